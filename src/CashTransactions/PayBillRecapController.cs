/*
 * Builds the journal preview for a bill payment by merging, through set unions, the journals of an
 * optional finance-charge purchase event, of each applied discount together with its settlement,
 * and of the payment itself. Inputs come from positional EntInfo.Parameters: index 0 is the
 * current event, index 2 the finance charges and index 3 the discount helpers. A foreign,
 * non-reversal payment gets its own journals from PreviewEventMulticurrency, which also receives
 * the discount journals for each bill. Any other payment gets them from the base class.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class PayBillRecapController : RecapTransactionsTransferController<IIntPayBillEventService, IPayBillEvent, UIEntityList<UIPayBillEvent, IPayBillEvent>, UIPayBillEvent>
    {
        private IPurchaseEventService _purchaseEventService;
        private IIntSettlePurchaseReturnEventService _settlePurchaseEventService;

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Maps each discount's PurchaseEventId to its journals. Only the multicurrency branch
            // reads it, and Add throws if two discounts share an id.
            var discountJournals = new Dictionary<int, IEnumerable<IJournalTransaction>>();
            IEnumerable<IJournalTransaction> result = Enumerable.Empty<IJournalTransaction>();

            if (CurrentEvent != null)
            {
                if (FinanceCharges != null)
                {
                    IEnumerable<IJournalTransaction> financeChargesJournals = PurchaseEventService.PreviewEvent(FinanceCharges);
                    // Union is deferred and drops journals that are equal under the default
                    // comparer, so a transaction returned by two previews appears once.
                    result = result.Union(financeChargesJournals);
                }

                if (Discounts != null)
                {
                    foreach (UIApplyPurchaseDiscountHelper discount in Discounts)
                    {
                        var disc = discount.GetDiscount();
                        var discountJournalt = PurchaseEventService.PreviewEvent(disc);
                        var settledDiscountJournaltpu = SettlePurchaseEventService.PreviewEvent(discount.GetSettledDiscount(disc));

                        // ToArray materialises the merged discount journals once, so the running
                        // result and the dictionary entry hold the same journals.
                        IJournalTransaction[] currentDiscountResult = discountJournalt.Union(settledDiscountJournaltpu).ToArray();
                        result = result.Union(currentDiscountResult);
                        discountJournals.Add(discount.PurchaseEventId, currentDiscountResult);
                    }
                }

                if (CurrentEvent.IsForeignPayment && !CurrentEvent.IsReversal)
                {
                    result = result.Union(ObjectService.PreviewEventMulticurrency(CurrentEvent.BusinessObject, discountJournals));
                }
                else
                {
                    result = result.Union(base.GetJournalTransactions());
                }
            }
            else
            {
                // With no current event, finance charges and discounts are skipped entirely and
                // only the base result is returned.
                result = base.GetJournalTransactions();
            }

            return result;
        }

        private IEnumerable<UIApplyPurchaseDiscountHelper> Discounts
        {
            get { return EntInfo.Parameters.Length > 3 ? EntInfo.Parameters[3] as IEnumerable<UIApplyPurchaseDiscountHelper> : null; }
        }

        private IPurchaseEvent FinanceCharges
        {
            get { return EntInfo.Parameters.Length > 2 ? EntInfo.Parameters[2] as IPurchaseEvent : null; }
        }

        private IPurchaseEventService PurchaseEventService
        {
            get { return _purchaseEventService ?? (_purchaseEventService = Context.CreateService<IPurchaseEventService>()); }
        }
        
        private IIntSettlePurchaseReturnEventService SettlePurchaseEventService
        {
            get { return _settlePurchaseEventService ?? (_settlePurchaseEventService = Context.CreateService<IIntSettlePurchaseReturnEventService>()); }
        }
    }
}
