using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface ISettlePurchaseReturnEventService : IBusinessObjectService<ISettlePurchaseReturnEvent>
    {
        /// <summary>A new settlement of the debit held by the bill.</summary>
        ISettlePurchaseReturnEvent GetNewItem(IPurchaseEvent source);
        ISettlePurchaseReturnToPurchaseEventLine GetNewPurchaseEventLine();
        ISettlePurchaseReturnToPurchaseOrderLine GetNewPurchaseOrderLine();
        string GetNextEventId();
    }
}
