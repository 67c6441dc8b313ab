/*
 * Previews the receipt of payment recorded with a sale order, not the order itself.
 * GetJournalTransactions returns journals only when the current sale-order payment has a nonzero
 * PaidToday and a receive-payment event was passed as the second parameter. That event goes to a
 * receive-payment service that is created on first use and then reused.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class SaleOrderRecapController : RecapTransactionsHelperController<IIntSaleOrderService, ISaleOrder, UISaleOrderPaymentList, UISaleOrderPayment>
    {
        private IReceivePaymentEventService _receivePaymentService;

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // If any piece is missing (no event, nothing paid today, or no payment event), the
            // result is null.
            if (CurrentEvent != null && CurrentEvent.PaidToday != 0
                && ReceivePaymentEvent != null)
            {
                return ReceivePaymentService.PreviewEvent(ReceivePaymentEvent);
            }
            return null;
        }

        private IReceivePaymentEvent ReceivePaymentEvent
        {
            get
            {
                // Count() > 1 guards index 1, and a parameter of another type also yields null
                // through the as cast.
                if (EntInfo.Parameters.Count() > 1)
                    return EntInfo.Parameters[1] as IReceivePaymentEvent;
                return null;
            }
        }

        private IReceivePaymentEventService ReceivePaymentService
        {
            get
            {
                if (_receivePaymentService == null)
                {
                    _receivePaymentService = (IReceivePaymentEventService)Context.CreateService<Huxley.API.Services.Accounting.IReceivePaymentEventService>();
                }
                return _receivePaymentService;
            }
        }
    }
}
