/*
 * Supplier card that adds read-only payment, refund and buying details to ICard.
 */
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISupplier : ICard
    {
        IPaymentDetails PaymentDetails { get; }
        IPaymentDetails RefundDetails { get; }
        ISupplierBuyingDetails BuyingDetails { get; }
    }
}
