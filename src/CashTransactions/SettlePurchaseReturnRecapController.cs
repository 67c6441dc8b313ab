/*
 * Builds the journal preview for settling a purchase return, using the same steps as the bill
 * payment. It adds optional finance-charge purchase journals from parameter index 2, each discount
 * helper at index 3 with its settlement, and the settlement's own journals. Here the discount
 * settlement is previewed through ObjectService instead of a separately created settlement
 * service. Foreign non-reversal settlements use PreviewEventMulticurrency with the discount
 * journals keyed by PurchaseEventId, and other settlements use the base class result.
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

    public class SettlePurchaseReturnRecapController : RecapTransactionsTransferController<IIntSettlePurchaseReturnEventService, ISettlePurchaseReturnEvent, UIEntityList<UISettlePurchaseReturnEvent, ISettlePurchaseReturnEvent>, UISettlePurchaseReturnEvent>
    {
        private IPurchaseEventService _purchaseEventService;

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Read only by the multicurrency branch. A repeated PurchaseEventId among the
            // discounts makes Add throw.
            var discountJournals = new Dictionary<int, IEnumerable<IJournalTransaction>>();
            IEnumerable<IJournalTransaction> result = Enumerable.Empty<IJournalTransaction>();

            if (CurrentEvent != null)
            {
                if (FinanceCharges != null)
                {
                    IEnumerable<IJournalTransaction> financeChargesJournals = PurchaseEventService.PreviewEvent(FinanceCharges);
                    result = result.Union(financeChargesJournals);
                }

                if (Discounts != null)
                {
                    foreach (UIApplyPurchaseDiscountHelper discount in Discounts)
                    {

                        var disc = discount.GetDiscount();
                        var discountJournalt = PurchaseEventService.PreviewEvent(disc);
                        // The settled discount is built from the same disc object previewed just
                        // above, whereas the sales-side controller settles the object produced by
                        // TryToClone.
                        var settledDiscountJournaltpu = ObjectService.PreviewEvent(discount.GetSettledDiscount(disc));

                        IJournalTransaction[] currentDiscountResult = discountJournalt.Union(settledDiscountJournaltpu).ToArray();
                        // Union removes journals that are equal under the default comparer, so
                        // overlapping previews contribute each transaction once.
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
            // Created on first use and reused for later previews in the same controller.
            get { return _purchaseEventService ?? (_purchaseEventService = Context.CreateService<IPurchaseEventService>()); }
        }
    }
}
