namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The kinds of custom list, as the lookups number them.</summary>
    public enum CustomListTypeEnum
    {
        Employee = VALNEVIK.Huxley.API.Entities.CustomListType.Employee,
    }
}
