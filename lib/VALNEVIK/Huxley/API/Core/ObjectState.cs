namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>Where a domain object stands against what is stored.</summary>
    public enum ObjectState
    {
        Unchanged,
        New,
        Modified,
        Deleted
    }
}
