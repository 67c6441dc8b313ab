/*
 * Adds the preview of a bill payment to the purchase event recap. The base journal transactions
 * are merged with those the pay-bill service previews for the third entity parameter, but only
 * when there is a current event, its PaidToday amount is nonzero and that parameter is a pay-bill
 * event. The service is created on first use and reused.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.API.View.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;


namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class PurchaseEventRecapController : RecapTransactionsTransferController<IIntPurchaseEventService,
                                                                                IPurchaseEvent, 
                                                                                UIPurchaseEventPaymentList,
                                                                                UIPurchaseEventPayment>
    {
        #region Overrides of RecapTransactionsTransferController<IIntPurchaseEventService,IPurchaseEvent,UIPurchaseEventPaymentList,UIPurchaseEventPayment>

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            IEnumerable<IJournalTransaction> results = base.GetJournalTransactions();

            if (CurrentEvent != null && CurrentEvent.PaidToday != 0 && PayBillEvent != null)
            {
                IEnumerable<IJournalTransaction> result = PayBillEventService.PreviewEvent(PayBillEvent);
                // Union removes duplicates by the elements' equality, so a transaction in both
                // sequences is listed once.
                results = results.Union(result);
            }
            return results;
        }

        #endregion

        private IPayBillEvent PayBillEvent
        {
            // Index 2 holds the pay-bill event; fewer than three parameters, or a parameter of
            // another type, gives null and skips the preview.
            get { return EntInfo.Parameters.Count() > 2 ? EntInfo.Parameters[2] as IPayBillEvent : null; }
        }

        private IPayBillEventService _payBillEventService;

        private IPayBillEventService PayBillEventService
        {
            // Created on first use and reused for the rest of the controller's life.
            get { return _payBillEventService ?? (_payBillEventService = Context.CreateService<IPayBillEventService>(false)); }
        }
    }
}
