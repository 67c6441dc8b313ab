using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPayBillContext : IUIContext, IUIContainerContext<IPayBillContainer>
    {
        IPayBillContainer GetPayBillContainerObjectById(int payBillId, int? accountId);
        IPayBillContainer GetReversalContainerObjectById(int payBillId);
        IPayBillContainer GetNewPayBillContainerObject(int? accountId);
        int? SavedPayBillId { get; }
        /// <summary>The finance charge bill made by the last save, to be printed.</summary>
        IPurchaseEvent FinanceCharge { get; }
        /// <summary>The discounts made by the last save, to be printed.</summary>
        IList<IPurchaseEvent> DiscountPrintList { get; }
        IDictionary<int, T> GetCachedItemMap<T>() where T : class, IBusinessObject;
        /// <summary>The supplier's bills and debits, what they owe the company, what the company owes them, and the account's next cheque number.</summary>
        void InitBaseBusinessEventSummary(bool includeClosed, int cardId, bool isReversal, int accountId, ref IEnumerable<IBaseBusinessEventSummary> summary, ref decimal outstandingAmount, ref decimal totalAmountDue, ref string nextEventId);
        /// <summary>Settles the supplier's debits against their open bills, oldest first, on the date; false when there was nothing to apply.</summary>
        bool AutoApplyToPurchaseDebit(int cardId, DateTime date);
        event EventHandler<DecoratorFaultArgs> OnDecoratorFault;
    }
}
