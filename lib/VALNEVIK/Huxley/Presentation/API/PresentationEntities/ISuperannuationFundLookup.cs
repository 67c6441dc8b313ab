namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A superannuation fund row for lookups.</summary>
    public interface ISuperannuationFundLookup : ILookupKey
    {
        string Description { get; }
    }
}
