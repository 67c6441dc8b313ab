namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How an item's stock is kept.</summary>
    public interface IInventoriedItem
    {
        double? MinimumLevelForReinventoryAlert { get; set; }
        double? DefaultReorderQuantity { get; set; }
        IItemAutoBuild ItemAutoBuild { get; set; }
    }
}
