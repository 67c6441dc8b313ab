using System.Collections.Generic;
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
        /// <summary>The journal a settlement posts, in the file's currency, with the given journals of the discounts it settles.</summary>
        IEnumerable<IJournalTransaction> PreviewEventMulticurrency(ISettlePurchaseReturnEvent settlement, object settledBillJournals);
    }
}
