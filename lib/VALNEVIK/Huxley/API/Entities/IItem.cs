using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An inventory or service item.</summary>
    public interface IItem : IAggregateRoot
    {
    }
}
