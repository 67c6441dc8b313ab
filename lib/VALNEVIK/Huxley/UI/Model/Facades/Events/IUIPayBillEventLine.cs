using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A bill or order of the supplier on a payment, with what the payment applies to it.</summary>
    public interface IUIPayBillEventLine
    {
        int PurchaseId { get; }
        PurchaseRegisterType LineType { get; }
        DateTime Date { get; }
        string Status { get; }
        PurchaseRegisterStatus StatusCode { get; }
        int? ForeignCurrencyId { get; }
        string ForeignCurrencyCode { get; }
        decimal? CurrencyExchangeRate { get; }
        bool IsForeignPayment { get; }
        decimal? TotalOwed { get; }
        decimal? TotalOwedForeign { get; }
        decimal AppliedAmount { get; set; }
        decimal AppliedAmountForeign { get; set; }
        decimal DiscountAmount { get; set; }
        decimal DiscountAmountForeign { get; set; }
    }
}
