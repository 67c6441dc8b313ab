using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPayBillEventService : IEventService<IPayBillEvent>, IPayBillEventService
    {
        new IPayBillEvent GetNewItem();
        IPayBillToPurchaseOrderLine GetNewOrderLine();
        IPayBillToPurchaseEventLine GetNewEventLine();
        /// <summary>The next cheque number of the account the money is paid out of.</summary>
        string GetNextEventId(int accountId);
        string GetNextReversalEventId();
        /// <summary>Whether the payment paid a deposit on an order that has since been made a bill.</summary>
        bool IsLinkedToConvertedDeposit(IPayBillEvent payment);
    }
}
