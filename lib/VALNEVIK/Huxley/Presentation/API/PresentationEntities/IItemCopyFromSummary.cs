namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item another item's details can be copied from.</summary>
    public interface IItemCopyFromSummary : ILookupKey
    {
        string ItemNumber { get; }
        string ItemName { get; }
        bool IsSold { get; }
        bool IsPurchased { get; }
        bool IsInventoried { get; }
    }
}
