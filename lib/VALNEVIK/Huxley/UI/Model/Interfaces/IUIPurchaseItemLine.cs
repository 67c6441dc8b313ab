using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.Locations;

namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>A line buying units of an item at a unit price, less a discount; on an order, with the units received.</summary>
    public interface IUIPurchaseItemLine : IUIFinancialLine
    {
        UIItem Item { get; set; }
        decimal UnitCount { get; set; }
        decimal UnitAmount { get; set; }
        decimal? UnitAmountForeign { get; set; }
        decimal PercentDiscount { get; set; }
        decimal UnitReceived { get; set; }
        UILocationLookup Location { get; set; }
    }
}
