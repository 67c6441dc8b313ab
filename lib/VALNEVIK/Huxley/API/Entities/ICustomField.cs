using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One of the named free-text fields of a card kind or of items.</summary>
    public interface ICustomField : IAggregateRoot
    {
        CustomFieldType Type { get; set; }
        int Index { get; set; }
        string Name { get; set; }
    }
}
