namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A location row for lookups; listed for an item it carries that item's stock on hand.</summary>
    public interface ILocationLookup : ILookupKey
    {
        string Identifier { get; }
        string Name { get; }
        bool IsVisible { get; }
        bool CanSell { get; }
        bool IsPrimary { get; }
    }
}
