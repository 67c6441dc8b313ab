namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A job row for lookups; header jobs only group detail jobs.</summary>
    public interface IJobLookup : ILookupKey
    {
        string Identifier { get; }
        string Name { get; }
        bool IsHeader { get; }
        bool IsVisible { get; }
        bool IsActive { get; }
    }
}
