using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>An invoice being entered or changed, with what the screen needs to know about it and the payment taken with it.</summary>
    public interface ISaleEventContainer : ISaleContainer
    {
        /// <summary>Whether any of the invoice's postings has been reconciled with a bank statement.</summary>
        bool IsSaleEventReconciled { get; }
        ISaleEvent SaleEvent { get; set; }
        ISaleEventTemplate SaleEventTemplate { get; set; }
        ISaleEventResetParameters ResetParameters { get; set; }
        ISaleOrder ConvertedSaleOrder { get; set; }
        ISaleQuote ConvertedSaleQuote { get; set; }
        /// <summary>The order holding what the invoice back-ordered.</summary>
        ISaleOrder SaleOrdersByBackOrder { get; set; }
        bool IsFinancialEditable { get; set; }
        bool IsInEditTemplateMode { get; set; }
        bool UpdateTemplateOnSave { get; set; }
        bool IsTaxInclusive { get; set; }
        string NextSaleEventId { get; set; }
        string NextMiscSaleEventId { get; set; }
        /// <summary>The account a payment taken with the invoice is deposited to.</summary>
        int? AccountId { get; set; }
        bool IsBankAccount { get; set; }
        IAccountLookup BankAccount { get; set; }
        IAccountLookup UnDepositedFundAccount { get; set; }
        /// <summary>Whether the payment taken with the invoice is to be recorded (not already paid on the order it converts).</summary>
        bool HasPayment { get; set; }
        decimal PaidToday { get; set; }
        decimal? PaidTodayForeign { get; set; }
        string PaymentMemo { get; set; }
        int PaymentMethodId { get; set; }
        IPaymentDetails PaymentDetails { get; set; }
        bool UpdateCustomerPaymentDetails { get; set; }
        decimal? TotalPaymentTowardsOrderInLocal { get; set; }
        decimal? MigratedGainLoss { get; set; }
        decimal? DiscountLinesTotal { get; set; }
        /// <summary>The item lines with units back-ordered, put on an order when the invoice is recorded.</summary>
        List<SaleEventItemLineObject> ItemLines { get; set; }
        IList<IActivitySlipTransaction> ActivitySlipTransactions { get; set; }
        IEnumerable<IActivity> LineActivities { get; set; }
        /// <summary>The activities of the customer's slips, each with its default rate.</summary>
        IEnumerable<KeyValuePair<IActivity, decimal?>> Activities { get; set; }
        IDictionary<int, decimal> CostPerHourBySlipId { get; set; }
        ICustomEmailContent CustomEmailContent { get; set; }
    }
}
