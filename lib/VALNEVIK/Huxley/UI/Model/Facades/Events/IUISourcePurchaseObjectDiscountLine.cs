using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A line of a bill or order that a discount may be taken on.</summary>
    public interface IUISourcePurchaseObjectDiscountLine
    {
        PurchaseRegisterType LineType { get; }
        bool DiscountRequired { get; }
        decimal DiscountTaken { get; }
        /// <summary>The bill (a UIPurchaseEvent) or order (a UIPurchaseOrder).</summary>
        IUIEntity PurchaseObject { get; }
    }
}
