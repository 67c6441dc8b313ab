using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleEvent : IBusinessEventBase
    {
        int? CardId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        string CustomerPO { get; set; }
        decimal TotalAmount { get; set; }
        int? TaxCodeId { get; set; }
        int? AccountId { get; set; }
        ICreditTerms CreditTerms { get; }
        bool IsOpen { get; }
        bool IsHistorical { get; }
        bool CanApplySurcharge { get; set; }
        /// <summary>1 when the invoice can be paid online, 0 when not.</summary>
        int? OnlinePaymentMethod { get; set; }
        bool CanApplyBPay { get; set; }
        int? CategoryId { get; set; }
        IDictionary<string, PropertyObject> Properties { get; }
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
        int? ForeignCurrencyId { get; }
        string ForeignCurrencyCode { get; }
        decimal? CurrencyExchangeRate { get; }
    }
}
