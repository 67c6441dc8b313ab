namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A user of the company file, for lookups.</summary>
    public interface IUserLookup : ILookupKey
    {
        string UserName { get; }
    }
}
