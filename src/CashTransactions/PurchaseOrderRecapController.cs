/*
 * Previews the journals of saving a purchase order. It starts with the receive-item event linked
 * to the order, whose line amounts are first refreshed from the order. When something is paid
 * today and a bill payment is supplied at parameter index 2, that payment's journals are added.
 * Either part may be absent, and the result is null when neither exists.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class PurchaseOrderRecapController : RecapTransactionsHelperController<IIntPurchaseOrderService, IPurchaseOrder, UIPurchaseOrderPaymentList, UIPurchaseOrderPayment>
    {
        private IPayBillEventService _payBillEventService;

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            IEnumerable<IJournalTransaction> journalTransactions = GetReceiveItemJournals();

            if (CurrentEvent != null && CurrentEvent.PaidToday != 0m && PayBillEvent != null)
            {
                IEnumerable<IJournalTransaction> billJournals = PayBillEventService.PreviewEvent(PayBillEvent);
                // GetReceiveItemJournals returns null when the order has no receive-item event, so
                // the bill journals then stand alone instead of being unioned.
                journalTransactions = journalTransactions != null ? journalTransactions.Union(billJournals) : billJournals;
            }

            return journalTransactions;
        }

        private IEnumerable<IJournalTransaction> GetReceiveItemJournals()
        {
            IEnumerable<IJournalTransaction> receiveItemJournals = null;
            var receiveItemEvent = ReceiveItemService.GetItemByOrderId(CurrentEvent.Id);
            if (receiveItemEvent != null)
            {
                // we must update the receive item amounts to match the new PO line amounts
                foreach (var line in receiveItemEvent.Lines)
                {
                    var poLine = CurrentEvent.Lines.OfType<UIPurchaseOrderItemLine>().Where(l => l.Id == line.PurchaseOrderItemLineId).FirstOrDefault();
                    // Lines are matched on PurchaseOrderItemLineId against the order's item lines.
                    // Amount and quantity are copied and the unit price is derived: an amount of
                    // 100 over 4 units gives 25, and 0 units gives 0 rather than a division error.
                    line.Amount.Value = poLine.BusinessObject.Amount.Value;
                    line.UnitCount = poLine.Quantity;
                    line.UnitAmount.Value = line.UnitCount != 0 ? line.Amount.Value / line.UnitCount : 0;
                }

                receiveItemJournals = ReceiveItemService.PreviewEvent(receiveItemEvent);
            }
            return receiveItemJournals;
        }

        private IPayBillEvent PayBillEvent
        {
            get { return EntInfo.Parameters.Length > 2 ? EntInfo.Parameters[2] as IPayBillEvent : null; }
        }

        private IPayBillEventService PayBillEventService
        {
            get { return _payBillEventService ?? (_payBillEventService = Context.CreateService<IPayBillEventService>()); }
        }

        private IReceiveItemEventService ReceiveItemService
        {
            // Unlike PayBillEventService, this calls Context.CreateService on every access instead
            // of caching the service in a field.
            get { return Context.CreateService<IReceiveItemEventService>(); }
        }
    }
}
