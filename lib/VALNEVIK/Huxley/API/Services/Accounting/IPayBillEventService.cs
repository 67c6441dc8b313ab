using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IPayBillEventService : IEventService<IPayBillEvent>
    {
        /// <summary>The journal a bill payment posts, in the file's currency, with the given journals of the bills it settles.</summary>
        IEnumerable<IJournalTransaction> PreviewEventMulticurrency(IPayBillEvent payment, object settledBillJournals);
        IPayBillEvent GetNewItem();
        IPayBillToPurchaseEventLine GetNewEventLine();
        /// <summary>A line paying a deposit on an order.</summary>
        IPayBillToPurchaseOrderLine GetNewOrderLine();
        /// <summary>The next cheque number of the account the money is paid out of.</summary>
        string GetNextEventId(int accountId);
    }
}
