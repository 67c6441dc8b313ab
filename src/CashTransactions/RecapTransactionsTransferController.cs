/*
 * Binds the recap controller to concrete event types and changes how the originating currency and
 * the journal transactions are found. The transfer variant takes the originating currency from the
 * event amount's foreign currency, which turns on foreign-currency display. Most concrete
 * controllers only fix the generic arguments. Superannuation builds its rows from a journal
 * transaction passed in directly, without previewing an event. Transfer money previews only when
 * both accounts are set. Settle sale return joins previews of finance charges, discounts and the
 * settlement into one sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Resources.Extensions;
using VALNEVIK.Huxley.Utilities.Extensions;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.UI.Controllers.CashTransactions;
using VALNEVIK.Huxley.UI.Controllers;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    /// <summary>
    /// Base for events whose parameter object also implements `IUIBaseTransferEvent`, so that their
    /// amount can carry a foreign currency.
    /// </summary>
    public class RecapTransactionsTransferController<IServ, IEventObj, UIEntEventList, UIEntEvent> : RecapTransactionsController<IServ, IEventObj, UIEntEventList, UIEntEvent>
        where IServ : class, IEventService<IEventObj>
        where IEventObj : class, IBusinessEventBase
        where UIEntEventList : class, IUIEntityList<UIEntEvent, IEventObj>
        where UIEntEvent : class, IUIEntity<IEventObj>
    {
        public override string OriginatingCurrency
        {
            get
            {
                // Reads Parameters[0] when present; an empty parameter list gives no transfer
                // event.
                var currentEvent = EntInfo.Parameters.Any() ? EntInfo.Parameters[0] as IUIBaseTransferEvent : null;

                // Example: an amount with foreign currency code "EUR" makes `OriginatingCurrency`
                // "EUR", which differs from local and gives foreign-currency display. No foreign
                // currency falls back to local, which gives `Default`.
                return currentEvent != null && currentEvent.Amount.ForeignCurrency != null
                    ? currentEvent.Amount.ForeignCurrency.Code
                    : LocalCurrency;
            }
        }
    }

    /// <summary>
    /// Derives from the plain recap controller, so the originating currency is always local.
    /// </summary>
    public class RecordJournalRecapController : RecapTransactionsController<IGeneralAccountingService, IGeneralAccountingEvent, UIGeneralAccountingEventList, UIGeneralAccountingEvent>
    {
    }

    public class HistoricalSaleRecapController : RecapTransactionsTransferController<IIntSaleEventService, ISaleEvent, UIEntityList<UIHistoricalSale, ISaleEvent>, UIHistoricalSale>
    {
    }

    public class HistoricalPurchaseRecapController : RecapTransactionsTransferController<IIntPurchaseEventService, IPurchaseEvent, UIEntityList<UIHistoricalPurchase, IPurchaseEvent>, UIHistoricalPurchase>
    {
    }

    public class PayRefundRecapController : RecapTransactionsTransferController<IIntPayRefundEventService, IPayRefundEvent, UIEntityList<UIPayRefundEvent, IPayRefundEvent>, UIPayRefundEvent>
    {
    }

    public class SpendMoneyRecapController : RecapTransactionsTransferController<IIntCashPaymentEventService, ICashPaymentEvent, UICashPaymentEventList, UICashPaymentEvent>
    {
    }
    

    public class PayEmployeeRecapController : RecapTransactionsTransferController<IIntEmployeePaymentEventService, IEmployeePaymentEvent, VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.UIEmployeePaymentEventList, VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.UIEmployeePaymentEvent>
    {
    }

    public class PayLiabilitiesRecapController : RecapTransactionsTransferController<IIntPayLiabilityEventService, IPayLiabilityEvent, UIEntityList<UIPayLiabilityEvent, IPayLiabilityEvent>, UIPayLiabilityEvent>
    {
    }

    public class PaySuperannuationRecapController : RecapTransactionsTransferController<IIntPaySuperannuationEventService, IPaySuperannuationEvent, VALNEVIK.Huxley.UI.Model.Facades.Base.UIEntityList<VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive.UIPaySuperannuationEvent, VALNEVIK.Huxley.API.Entities.PayrollAU.IPaySuperannuationEvent>, VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive.UIPaySuperannuationEvent>
    {
        /// <summary>
        /// A separate cache for this class. The base class's private cache is never filled here
        /// because this override replaces the base getter.
        /// </summary>
        private IEnumerable<UIJournalTransactionFlat> _journalList;


        public override IEnumerable<UIJournalTransactionFlat> JournalList
        {
            get
            {
                // Unlike the base getter, this does not wait for an event and does not set
                // `RecapDisplayType` on the rows.
                if (_journalList == null)
                {
                    // Here `Parameters[0]` is expected to be a journal transaction rather than an
                    // event. A missing or different object gives an empty input list.
                    var journalTransactions = JournalTransaction != null
                        ? new List<IJournalTransaction> {JournalTransaction}
                        : new List<IJournalTransaction>();

                    _journalList = RecapUtility.GetJournalList(journalTransactions, Context);
                }
                return _journalList;
            }
        }

        private IJournalTransaction JournalTransaction
        {
            get { return EntInfo.Parameters.Any() ? EntInfo.Parameters[0] as IJournalTransaction : null; }
        }
    }

    public class ReceiveMoneyRecapController : RecapTransactionsTransferController<IIntCashReceiptEventService, ICashReceiptEvent, UICashReceiptEventList, UICashReceiptEvent>
    {
    }

    public class ReceiveRefundRecapController : RecapTransactionsTransferController<IIntReceiveRefundEventService, IReceiveRefundEvent, UIReceiveRefundEventList, UIReceiveRefundEvent>
    {
    }

    /// <summary>
    /// Derives from the plain recap controller rather than the transfer one, so the originating
    /// currency stays local.
    /// </summary>
    public class TransferMoneyRecapController : RecapTransactionsController<ITransferMoneyEventService, ITransferMoneyEvent, UITransferMoneyList, UITransferMoney>
    {
        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Previews only when both the from-account and the to-account are set. Otherwise null
            // is handed on to `RecapUtility.GetJournalList`.
            if (CurrentEvent?.BusinessObject?.FromAccountId != null && CurrentEvent?.BusinessObject?.ToAccountId != null)
            {
                return ObjectService.PreviewEvent(CurrentEvent.BusinessObject);
            }
            return null;
        }
    }

    public class SettleSaleReturnRecapController : RecapTransactionsTransferController<IIntSettleSaleReturnEventService, ISettleSaleReturnEvent, UIEntityList<UISettleSaleReturnEvent, ISettleSaleReturnEvent>, UISettleSaleReturnEvent>
    {
        protected override IEnumerable<IJournalTransaction> GetJournalTransactions()
        {
            // Starts empty so that each group below can be appended with `Union`.
            IEnumerable<IJournalTransaction> journalTransactions = Enumerable.Empty<IJournalTransaction>();

            if (CurrentEvent != null)
            {
                if (FinanceCharges != null)
                {
                    // Finance charges are a sale event, so they are previewed with the sale
                    // service, not this controller's own service.
                    var financeChargesJournalTransactions = SaleEventService.PreviewEvent(FinanceCharges);
                    // `Union` drops items equal to ones already collected, using the transactions'
                    // own equality.
                    journalTransactions = journalTransactions.Union(financeChargesJournalTransactions);
                }

                // Maps a sale id to its discount journals; the multicurrency preview receives this
                // map.
                Dictionary<int, IEnumerable<IJournalTransaction>> originSaleMapping = new Dictionary<int, IEnumerable<IJournalTransaction>>();
                if (Discounts != null)
                {
                    // Designhelper for "discount of sale" uses both sale and settleSaleReturn service directly
                    // controller just takes the final data for them, however, preview event of settleSaleReturn needs the sale event first
                    foreach (var discount in Discounts)
                    {
                        // The settled discount is built from this discount event, so the sale
                        // preview comes before the settle preview.
                        var discountEvent = discount.GetDiscount();

                        var discountJournalTransactions = SaleEventService.PreviewEvent(discountEvent);


                        // `ToArray` runs both previews once, so the same array is added to the
                        // result and stored in the map.
                        var discountedJournalTransactions = discountJournalTransactions.Union(ObjectService.PreviewEvent(discount.GetSettledDiscount(discountEvent))).ToArray();

                        journalTransactions =
                            journalTransactions.Union(discountedJournalTransactions);

                        // `Dictionary.Add` throws `ArgumentException` if two discount helpers
                        // carry the same `SaleId`.
                        originSaleMapping.Add(discount.SaleId, discountedJournalTransactions);
                    }
                }

                // Only a foreign, non-reversal settlement uses the multicurrency preview with the
                // discount map. Every other case uses the base preview.
                if (CurrentEvent.IsForeign && !CurrentEvent.IsReversal)
                {
                    journalTransactions = journalTransactions.Union(ObjectService.PreviewEventMulticurrency(CurrentEvent.BusinessObject, originSaleMapping));
                }
                else
                {
                    journalTransactions = journalTransactions.Union(base.GetJournalTransactions());
                }
            }
            else
            {
                journalTransactions = base.GetJournalTransactions();
            }

            // The previews have already run; only the `Union` joining is deferred until the result
            // is enumerated.
            return journalTransactions;
        }

        private IEnumerable<UIApplySaleDiscountHelper> Discounts
        {
            get
            {
                // The fourth parameter holds the discount helpers. A shorter list or another type
                // gives null, and discounts are skipped.
                return EntInfo.Parameters.Count() > 3 ? EntInfo.Parameters[3] as IEnumerable<UIApplySaleDiscountHelper> : null;
            }
        }

        private ISaleEvent FinanceCharges
        {
            get
            {
                // The third parameter holds the finance-charge sale event. A shorter list or
                // another type gives null.
                return EntInfo.Parameters.Count() > 2 ? EntInfo.Parameters[2] as ISaleEvent : null;
            }
        }

        private ISaleEventService _saleEventService;
        /// <summary>
        /// The sale service is created on first use and reused afterwards.
        /// </summary>
        private ISaleEventService SaleEventService => 
                       _saleEventService ?? (_saleEventService = Context.CreateService<ISaleEventService>(false));
    }
}
