namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item's stock at one location, as stored and as the user sets it.</summary>
    public interface IMoveItemLocation
    {
        /// <summary>The location's ID as the user knows it.</summary>
        string LocationId { get; }
        int LocationRecordId { get; }
        string LocationName { get; }
        decimal LocationQuantityInDB { get; }
        decimal? LocationQuantity { get; set; }
    }
}
