/*
 * Builds the journal preview for receiving a customer payment, following the same steps as the
 * bill payment but on the sales side. It adds finance-charge sale journals from parameter index 2,
 * then the discount and settlement journals for each discount helper at index 3, then the
 * payment's own journals. Each settlement is previewed from the object TryToClone produces, after
 * its line remainders have been redistributed. A foreign, non-reversal payment gets its journals
 * from PreviewEventMulticurrency together with the per-sale discount journals keyed by SaleId, and
 * any other payment falls back to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.BusinessLayer.Utilities;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public class ReceivePaymentRecapController : RecapTransactionsTransferController<IIntReceivePaymentEventService, IReceivePaymentEvent, UIEntityList<UIReceivePaymentEvent, IReceivePaymentEvent>, UIReceivePaymentEvent>
    {
        private ISaleEventService _saleEventService;
        private IIntSettleSaleReturnEventService _settleSaleEventService;

        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            IEnumerable<IJournalTransaction> result = Enumerable.Empty<IJournalTransaction>();

            if (CurrentEvent != null)
            {
                if (FinanceCharges != null)
                {
                    IEnumerable<IJournalTransaction> financeChargesJournals = SaleEventService.PreviewEvent(FinanceCharges);
                    result = result.Union(financeChargesJournals);
                }

                // Keyed by SaleId and read only by the multicurrency branch. Dictionary.Add throws
                // if two discount helpers carry the same sale id.
                var discountJournals = new Dictionary<int, IEnumerable<IJournalTransaction>>();
                if (Discounts != null)
                {
                    foreach (UIApplySaleDiscountHelper discount in Discounts)
                    {
                        ISaleEvent discountJournal = discount.GetDiscount();
                        // The discount is previewed exactly as GetDiscount returns it, before any
                        // remainder distribution.
                        var discountJournalt = SaleEventService.PreviewEvent(discountJournal);
                        
                        ISaleEvent cloneCloned = null;

                        ModelUtils.TryToClone(discountJournal, ref cloneCloned);
                        
                        // Remainders are distributed over the financial lines of the object
                        // TryToClone placed in cloneCloned, not over discountJournal. That object
                        // is what GetSettledDiscount receives, so the settlement preview reflects
                        // the distributed amounts.
                        DistributeRemainderHelper.DistributeRemainders(cloneCloned.Lines.OfType<ISaleEventFinancialLine>(), cloneCloned);

                        var settledDiscountJournal = SettleSaleEventService.PreviewEvent(discount.GetSettledDiscount(cloneCloned));

                        // Materialised once, so the accumulated result and the dictionary entry
                        // hold the same journals.
                        IJournalTransaction[] currentDiscountResult = discountJournalt.Union(settledDiscountJournal).ToArray();
                        result = result.Union(currentDiscountResult);
                        discountJournals.Add(discount.SaleId, currentDiscountResult);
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
                // Without a current event, no finance charges or discounts are considered.
                result = base.GetJournalTransactions();
            }

            return result;
        }

        private IEnumerable<UIApplySaleDiscountHelper> Discounts
        {
            get { return EntInfo.Parameters.Length > 3 ? EntInfo.Parameters[3] as IEnumerable<UIApplySaleDiscountHelper> : null; }
        }

        private ISaleEvent FinanceCharges
        {
            get { return EntInfo.Parameters.Length > 2 ? EntInfo.Parameters[2] as ISaleEvent : null; }
        }
        
        private ISaleEventService SaleEventService
        {
            get { return _saleEventService ?? (_saleEventService = Context.CreateService<ISaleEventService>()); }
        }

        private IIntSettleSaleReturnEventService SettleSaleEventService
        {
            get { return _settleSaleEventService ?? (_settleSaleEventService = Context.CreateService<IIntSettleSaleReturnEventService>()); }
        }
    }
}
