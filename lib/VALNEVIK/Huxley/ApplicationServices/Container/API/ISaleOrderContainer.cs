/*
 * Extends the sale container with the order, its template, reset parameters and a quote it may
 * have been converted from. It also holds next order ids and a freight tax code. Deposit details
 * cover the accounts payment may go to, the amounts paid, and the payment method id and details.
 * Time billing slips and line activities travel with it.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An order being entered or changed, with the deposit paid on it.</summary>
    public interface ISaleOrderContainer : ISaleContainer
    {
        ISaleOrder SaleOrder { get; set; }
        ISaleOrderTemplate TemplateSource { get; set; }
        ISaleOrderResetParameters ResetParameters { get; set; }
        ISaleQuote ConvertedSaleQuote { get; set; }
        bool IsInEditTemplateMode { get; set; }
        /// <summary>
        /// Two next ids are kept, one for regular orders and one for miscellaneous orders, and they
        /// are set independently.
        /// </summary>
        string NextSaleOrderId { get; set; }
        string NextMiscSaleOrderId { get; set; }
        int FreightTaxCodeId { get; set; }
        IAccountLookup BankAccount { get; set; }
        IAccountLookup UndepositedFundsAccount { get; set; }
        bool IsPaymentBankAccount { get; set; }
        decimal PaidToday { get; set; }
        /// <summary>
        /// PaidTodayForeign is nullable while PaidToday is not, so a missing foreign amount is null
        /// rather than zero.
        /// </summary>
        decimal? PaidTodayForeign { get; set; }
        int PaymentMethodId { get; set; }
        IPaymentDetails PaymentDetails { get; set; }
        bool IsUpdateCustomerPaymentDetails { get; set; }
        IList<IActivitySlipTransaction> ActivitySlipTransactions { get; set; }
        IEnumerable<IActivity> LineActivities { get; set; }
    }
}
