using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A line of an invoice or order that a discount may be given on.</summary>
    public interface IUISourceSaleObjectDiscountLine
    {
        SaleRegisterType LineType { get; }
        int? ForeignCurrencyId { get; }
        bool DiscountRequired { get; }
        decimal DiscountGiven { get; }
        /// <summary>The invoice (a UISaleEvent) or order (a UISaleOrder).</summary>
        IUIEntity SaleObject { get; }
    }
}
