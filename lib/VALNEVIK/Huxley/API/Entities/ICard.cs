using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A contact card: a customer, supplier, employee or personal contact.</summary>
    public interface ICard : IAggregateRoot
    {
        CardType Type { get; }
    }
}
