namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A saved comment row for lookups.</summary>
    public interface ICommentLookup : ILookupKey
    {
        string Description { get; }
    }
}
