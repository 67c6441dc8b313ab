using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An invoice or order of the customer on a payment, with what the payment applies to it.</summary>
    public interface IUIReceivePaymentEventLine
    {
        int SaleId { get; }
        SaleRegisterType LineType { get; }
        DateTime Date { get; }
        string Status { get; }
        SaleRegisterStatus StatusCode { get; }
        int? ForeignCurrencyId { get; }
        decimal? TotalDue { get; }
        decimal? TotalDueForeign { get; }
        decimal AppliedAmount { get; set; }
        decimal AppliedAmountForeign { get; set; }
        decimal DiscountAmount { get; set; }
        decimal DiscountAmountForeign { get; set; }
    }
}
