namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A price level row for lookups; Index 0 is the base selling price.</summary>
    public interface IPriceLevelLookup : ILookupKey
    {
        string Name { get; set; }
        int Index { get; }
    }
}
