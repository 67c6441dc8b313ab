using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface ISettleSaleReturnEventService : IServiceBase
    {
        /// <summary>A new settlement of the credit held by the sale.</summary>
        ISettleSaleReturnEvent GetNewItem(ISaleEvent source);
        ISettleSaleReturnToSaleEventLine GetNewSaleEventLine();
        ISettleSaleReturnToSaleOrderLine GetNewSaleOrderLine();
        /// <summary>The journal a settlement posts, in the file's currency, with the given journals of the discounts it settles.</summary>
        IEnumerable<IJournalTransaction> PreviewEventMulticurrency(ISettleSaleReturnEvent settlement, object settledSaleJournals);
    }
}
