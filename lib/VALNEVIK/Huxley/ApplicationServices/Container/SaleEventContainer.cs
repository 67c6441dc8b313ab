/*
 * Mutable state for a sale event: the event, its template and reset parameters, any converted
 * order or quote, a reversed event and back-order link, editability and template flags, next ids,
 * payment account and amount data, item lines, activity slips and activities with hourly costs,
 * and custom email content. Every flag starts false and every reference null; none of the lists is
 * initialised.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SaleEventContainer : ISaleEventContainer
    {
        /// <summary>
        /// Nullable, so null stays distinct from a checked false.
        /// </summary>
        public bool? IsMultiLocationExists { get; set; }
        public bool IsSaleEventReconciled { get; set; }
        public ISaleEvent SaleEvent { get; set; }
        public ISaleEventTemplate SaleEventTemplate { get; set; }
        public ISaleEventResetParameters ResetParameters { get; set; }
        public ISaleOrder ConvertedSaleOrder { get; set; }
        public ISaleQuote ConvertedSaleQuote { get; set; }
        public ISaleEvent ReversedSaleEvent { get; set; }
        public ISaleOrder SaleOrdersByBackOrder { get; set; }
        public bool IsFinancialEditable { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public bool UpdateTemplateOnSave { get; set; }
        public bool IsTaxInclusive { get; set; }
        public string NextSaleEventId { get; set; }
        public string NextMiscSaleEventId { get; set; }
        public int? AccountId { get; set; }
        public bool IsBankAccount { get; set; }
        public IAccountLookup BankAccount { get; set; }
        public IAccountLookup UnDepositedFundAccount { get; set; }
        public bool HasPayment { get; set; }
        /// <summary>
        /// PaidToday defaults to zero while PaidTodayForeign is nullable, so a missing foreign
        /// amount is null rather than zero.
        /// </summary>
        public decimal PaidToday { get; set; }
        public decimal? PaidTodayForeign { get; set; }
        public string PaymentMemo { get; set; }
        public int PaymentMethodId { get; set; }
        public IPaymentDetails PaymentDetails { get; set; }
        public bool UpdateCustomerPaymentDetails { get; set; }
        public decimal? TotalPaymentTowardsOrderInLocal { get; set; }
        public decimal? MigratedGainLoss { get; set; }
        public decimal? DiscountLinesTotal { get; set; }
        public List<SaleEventItemLineObject> ItemLines { get; set; }
        public IList<IActivitySlipTransaction> ActivitySlipTransactions { get; set; }
        public IEnumerable<IActivity> LineActivities { get; set; }
        /// <summary>
        /// Pairs each activity with an optional decimal; a null value means none is set, distinct
        /// from zero.
        /// </summary>
        public IEnumerable<KeyValuePair<IActivity, decimal?>> Activities { get; set; }
        /// <summary>
        /// Maps int keys to decimal amounts and starts null.
        /// </summary>
        public IDictionary<int, decimal> CostPerHourBySlipId { get; set; }
        public ICustomEmailContent CustomEmailContent { get; set; }
    }
}
