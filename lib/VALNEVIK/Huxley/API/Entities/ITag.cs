using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A contact identifier: a letter that can be ticked on a card.</summary>
    public interface ITag : IAggregateRoot
    {
    }
}
