namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item's stock on hand at one location.</summary>
    public interface IItemLocationSummary
    {
        int LocationId { get; }
        string LocationIdentifier { get; }
        string LocationName { get; }
        double Quantity { get; }
    }
}
