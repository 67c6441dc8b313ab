using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.ValueObjects
{
    /// <summary>Payment details for a payment into a bank account.</summary>
    public interface IBankPaymentDetails : IPaymentDetails, IDomainObject
    {
    }
}
