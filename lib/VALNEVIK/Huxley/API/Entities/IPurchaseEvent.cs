using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A bill from a supplier; a historical one was owed before the company file's conversion date.</summary>
    public interface IPurchaseEvent : IPurchaseBase, IBaseTransferEvent
    {
        new int? CardId { get; set; }
        new DateTime DateOccurred { get; set; }
        DateTime DueDate { get; set; }
        bool IsForeignPurchase { get; }
        /// <summary>A reversal of another bill, entered to undo it.</summary>
        bool IsReversal { get; set; }
        bool TaxablePaymentsReporting { get; set; }
        decimal TotalAmount { get; set; }
        int? AccountId { get; set; }
        int? TaxCodeId { get; set; }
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
        IList<IPurchaseEventLine> Lines { get; }
        new int? ForeignCurrencyId { get; set; }
        new string ForeignCurrencyCode { get; set; }
        decimal? CurrencyExchangeRate { get; set; }
    }
}
