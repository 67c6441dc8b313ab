using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A ledger account.</summary>
    public interface IAccount : IAggregateRoot
    {
    }
}
