namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The text in one of a record's custom fields (index 0 to 2).</summary>
    public interface ICustomFieldValue
    {
        int Index { get; set; }
        string Value { get; set; }
    }
}
