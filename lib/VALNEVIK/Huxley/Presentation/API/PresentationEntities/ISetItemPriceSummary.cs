namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A sold item's row on the set item prices list.</summary>
    public interface ISetItemPriceSummary : ILookupKey
    {
        string ItemNumber { get; }
        string ItemName { get; }
        string SellingUnitOfMeasure { get; }
        /// <summary>The worth of each unit on hand; none when nothing is on hand.</summary>
        decimal? AvgCost { get; }
        /// <summary>The unit cost of the last stock brought in; none when nothing was.</summary>
        decimal? LastCost { get; }
        decimal SellPrice { get; set; }
    }
}
