using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleEvent : ISaleBase
    {
        new decimal TotalAmount { get; set; }
        int? TaxCodeId { get; set; }
        int? AccountId { get; set; }
        bool IsOpen { get; }
        bool IsHistorical { get; }
        bool CanApplySurcharge { get; set; }
        /// <summary>1 when the invoice can be paid online, 0 when not.</summary>
        int? OnlinePaymentMethod { get; set; }
        bool CanApplyBPay { get; set; }
        IList<ISaleEventLine> Lines { get; }
        /// <summary>The amount before tax.</summary>
        MutableAmount Amount { get; }
        MutableAmount EffectiveTaxAmount { get; }
        /// <summary>What has been paid or credited against the sale.</summary>
        MutableAmount AllocatedAmount { get; }
        MutableAmount PaidToDate { get; }
        decimal? AmountForeign { get; }
        decimal EffectiveTaxAmountForeign { get; }
        decimal AllocatedAmountForeign { get; }
        decimal PaidToDateForeign { get; }
        bool IsForeignSale { get; }
        /// <summary>More has been paid or credited than the sale is for, leaving a credit.</summary>
        bool IsOverpaid { get; }
        string ForeignCurrencyCode { get; }
        /// <summary>The parts the invoice is to be paid in, when it has a payment schedule.</summary>
        IList<IInvoicePaymentSchedule> PaymentSchedules { get; set; }
        TransactionSourceOption? TransactionSource { get; }
        /// <summary>The fee the online payment processor charged on the payment, if paid online.</summary>
        int? MerchantFeeId { get; }
        decimal? MerchantFeeAmount { get; }
    }
}
