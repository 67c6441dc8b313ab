/*
 * Read-only payment method row whose MethodType uses the entities' PaymentType enum.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface IPaymentMethodSummary
    {
        int Id { get; }
        string Description { get; }
        PaymentType MethodType { get; }
    }
}
