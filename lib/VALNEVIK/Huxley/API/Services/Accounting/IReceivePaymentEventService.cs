using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IReceivePaymentEventService : IEventService<IReceivePaymentEvent>
    {
        /// <summary>The journal a payment posts, in the file's currency, with the given journals of the sales it settles.</summary>
        IEnumerable<IJournalTransaction> PreviewEventMulticurrency(IReceivePaymentEvent payment, object settledSaleJournals);
        IReceivePaymentEvent GetNewItem();
        IReceivePaymentToSaleEventLine GetNewSaleEventLine();
        IReceivePaymentToSaleOrderLine GetNewSaleOrderLine();
        VALNEVIK.Huxley.API.ValueObjects.IPaymentDetails GetNewPaymentDetails();
    }
}
