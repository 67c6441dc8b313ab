using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A bill from a supplier; a historical one was owed before the company file's conversion date.</summary>
    public interface IPurchaseEvent : IBusinessEventBase
    {
        int? CardId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        string SupplierInvoiceNumber { get; set; }
        decimal TotalAmount { get; set; }
        int? AccountId { get; set; }
        int? TaxCodeId { get; set; }
        int? CategoryId { get; set; }
        ICreditTerms CreditTerms { get; }
        bool IsHistorical { get; }
        /// <summary>The amount before tax.</summary>
        MutableAmount Amount { get; }
        MutableAmount EffectiveTaxAmount { get; }
        /// <summary>What has been paid or settled against the bill.</summary>
        MutableAmount AllocatedAmount { get; }
        MutableAmount PaidToDate { get; }
        decimal? AmountForeign { get; }
        decimal EffectiveTaxAmountForeign { get; }
        decimal AllocatedAmountForeign { get; }
        decimal PaidToDateForeign { get; }
        /// <summary>More has been paid or settled than the bill is for, leaving a debit.</summary>
        bool IsOverpaid { get; }
        IDictionary<string, PropertyObject> Properties { get; }
        IList<IPurchaseEventLine> Lines { get; }
        DocumentAction DocumentAction { get; set; }
        int? ForeignCurrencyId { get; }
        string ForeignCurrencyCode { get; }
        decimal? CurrencyExchangeRate { get; }
    }
}
