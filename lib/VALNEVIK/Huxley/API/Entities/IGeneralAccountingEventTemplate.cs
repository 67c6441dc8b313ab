using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved general journal entry that a recurring schedule records again.</summary>
    public interface IGeneralAccountingEventTemplate : IAggregateRoot
    {
    }
}
