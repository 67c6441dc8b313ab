/*
 * Customer card that adds read-only payment details and selling details to ICard.
 */
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ICustomer : ICard
    {
        IPaymentDetails PaymentDetails { get; }
        ICustomerSellingDetails SellingDetails { get; }
    }
}
