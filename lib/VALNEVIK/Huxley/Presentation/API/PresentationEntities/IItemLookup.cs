namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item row for lookups, with what the item is bought, sold or stocked for.</summary>
    public interface IItemLookup : ILookupKey
    {
        string ItemNumber { get; }
        string ItemName { get; }
        bool IsInactive { get; }
        bool IsSold { get; }
        bool IsPurchased { get; }
        bool IsInventoried { get; }
    }
}
