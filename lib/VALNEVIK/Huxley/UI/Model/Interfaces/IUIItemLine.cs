using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.Locations;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A line selling units of an item at a unit price, less a discount.</summary>
    public interface IUIItemLine : IUIFinancialLine, IUIDateLine
    {
        UIItem Item { get; set; }
        int? ItemId { get; set; }
        decimal UnitCount { get; set; }
        decimal UnitAmount { get; set; }
        decimal? UnitAmountForeign { get; set; }
        decimal PercentDiscount { get; set; }
        decimal ItemTotal { get; set; }
        UILocationLookup Location { get; set; }
    }
}
