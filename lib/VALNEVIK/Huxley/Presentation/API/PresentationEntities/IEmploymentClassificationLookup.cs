namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An employment classification row for lookups.</summary>
    public interface IEmploymentClassificationLookup : ILookupKey
    {
        string Description { get; }
    }
}
