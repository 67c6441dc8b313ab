using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A saved receive money that a recurring schedule records again.</summary>
    public interface ICashReceiptEventTemplate : IAggregateRoot
    {
    }
}
