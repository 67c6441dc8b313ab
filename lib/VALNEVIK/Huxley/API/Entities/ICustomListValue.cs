using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A value that can be picked from a custom list.</summary>
    public interface ICustomListValue : IAggregateRoot
    {
        int CustomListId { get; set; }
        string Name { get; set; }
        string Value { get; set; }
    }
}
