/*
 * Mutable state for a sale order: the order, its template and reset parameters, a converted quote,
 * next ids, a freight tax code id, payment accounts, amounts and method, and activity slips with
 * line activities. All references start null, while FreightTaxCodeId and PaymentMethodId start at
 * zero.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class SaleOrderContainer : ISaleOrderContainer
    {
        /// <summary>
        /// Nullable, so null is kept apart from false.
        /// </summary>
        public bool? IsMultiLocationExists { get; set; }
        public ISaleOrder SaleOrder { get; set; }
        public ISaleOrderTemplate TemplateSource { get; set; }
        public ISaleOrderResetParameters ResetParameters { get; set; }
        public ISaleQuote ConvertedSaleQuote { get; set; }
        public bool IsInEditTemplateMode { get; set; }
        public string NextSaleOrderId { get; set; }
        public string NextMiscSaleOrderId { get; set; }
        public int FreightTaxCodeId { get; set; }
        public IAccountLookup BankAccount { get; set; }
        public IAccountLookup UndepositedFundsAccount { get; set; }
        public bool IsPaymentBankAccount { get; set; }
        public decimal PaidToday { get; set; }
        /// <summary>
        /// Nullable, unlike PaidToday, so an absent foreign amount is null rather than zero.
        /// </summary>
        public decimal? PaidTodayForeign { get; set; }
        public int PaymentMethodId { get; set; }
        public IPaymentDetails PaymentDetails { get; set; }
        public bool IsUpdateCustomerPaymentDetails { get; set; }
        public IList<IActivitySlipTransaction> ActivitySlipTransactions { get; set; }
        public IEnumerable<IActivity> LineActivities { get; set; }
    }
}
