namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A tax table row for lookups.</summary>
    public interface ITaxTableLookup : ILookupKey
    {
        string Description { get; }
    }
}
