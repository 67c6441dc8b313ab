namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>How many units of an item are on hand at a location.</summary>
    public interface IItemLocationInventoryLookup
    {
        int ItemId { get; }
        int LocationId { get; }
        decimal OnHand { get; }
    }
}
