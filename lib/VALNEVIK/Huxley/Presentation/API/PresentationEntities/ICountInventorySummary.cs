namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item's row on the count inventory list: what is on hand and what was counted.</summary>
    public interface ICountInventorySummary
    {
        int ItemId { get; }
        string ItemNumber { get; }
        string ItemName { get; }
        int LocationId { get; set; }
        double OnHand { get; }
        double? Counted { get; set; }
        int? InventoryAdjustmentAccountId { get; set; }
        /// <summary>The asset account the item's stock value is kept in.</summary>
        int? InventoriedAccountId { get; }
    }
}
