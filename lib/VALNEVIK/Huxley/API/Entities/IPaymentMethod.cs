using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A way payments are made or received.</summary>
    public interface IPaymentMethod : IAggregateRoot
    {
        string Description { get; set; }
        PaymentType MethodType { get; set; }
    }
}
