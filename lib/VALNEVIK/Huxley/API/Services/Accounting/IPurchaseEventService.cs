using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IPurchaseEventService : IEventService<IPurchaseEvent>
    {
        IPurchaseEventLine GetNewLine();
        /// <summary>A new bill from the supplier for a charge for paying late, its amounts including tax.</summary>
        IPurchaseEvent GetNewFinanceCharge();
        /// <summary>A new debit from the supplier of the bill for the discount taken on it.</summary>
        IPurchaseEvent GetNewDiscount(IPurchaseEvent bill, decimal discount);
        IPurchaseEvent GetNewDiscount(IPurchaseOrder order, decimal discount);
        void UpdateDocumentAction(IEnumerable<int> purchaseIds, DocumentAction documentAction);
    }
}
