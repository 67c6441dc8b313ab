/*
 * Adds the preview of a received customer payment to the sale event recap. The base journal
 * transactions are merged with those the receive-payment service previews for the second entity
 * parameter, but only when there is a current event, its PaidTodayProxy is nonzero and that
 * parameter is a receive-payment event. The service is created on first use and reused.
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
    public class SaleEventRecapController : RecapTransactionsTransferController<IIntSaleEventService,
                                                                                ISaleEvent, 
                                                                                UISaleEventPaymentList,
                                                                                UISaleEventPayment>
    {
        #region Overrides of RecapTransactionsTransferController<IIntSaleEventService,ISaleEvent,UISaleEventPaymentList,UISaleEventPayment>

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            IEnumerable<IJournalTransaction> results = base.GetJournalTransactions();

            if (CurrentEvent != null && CurrentEvent.PaidTodayProxy != 0 && ReceivePaymentEvent != null)
            {
                IEnumerable<IJournalTransaction> result = ReceivePaymentService.PreviewEvent(ReceivePaymentEvent);
                // Union removes duplicates by the elements' equality, so a transaction in both
                // sequences is listed once.
                results = results.Union(result); 
            }
            return results;
        }

        #endregion

        private IReceivePaymentEvent ReceivePaymentEvent
        {
            // Index 1 holds the receive-payment event; fewer than two parameters, or a parameter
            // of another type, gives null and skips the preview.
            get { return EntInfo.Parameters.Count() > 1 ? EntInfo.Parameters[1] as IReceivePaymentEvent : null; }
        }

        private IReceivePaymentEventService _receivePaymentService;

        private IReceivePaymentEventService ReceivePaymentService
        {
            // Created on first use and reused for the rest of the controller's life.
            get { return _receivePaymentService ?? (_receivePaymentService = Context.CreateService<IReceivePaymentEventService>(false)); }
        }
    }
}
