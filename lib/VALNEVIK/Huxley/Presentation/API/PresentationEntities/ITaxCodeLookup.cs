namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A tax code row for lookups.</summary>
    public interface ITaxCodeLookup : ILookupKey
    {
        string Code { get; }
        string Description { get; }
    }
}
