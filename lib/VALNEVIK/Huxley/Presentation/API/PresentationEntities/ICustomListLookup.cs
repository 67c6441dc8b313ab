namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A custom list row; ListType is the list's custom list type as a number.</summary>
    public interface ICustomListLookup : ILookupKey
    {
        int ListType { get; }
        int ListIndex { get; }
        string Name { get; }
        string ListName { get; }
    }
}
