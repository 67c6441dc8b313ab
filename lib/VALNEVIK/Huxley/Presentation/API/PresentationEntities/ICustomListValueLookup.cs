namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A custom list value row, with the type and index of the list it belongs to.</summary>
    public interface ICustomListValueLookup : ILookupKey
    {
        int CustomListID { get; }
        int ListType { get; }
        int ListIndex { get; }
        string Name { get; }
    }
}
