/*
 * Wraps one payment method entity, which stays null until assigned.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PaymentMethodContainer : IPaymentMethodContainer
    {
        public IPaymentMethod PaymentMethod { get; set; }
    }
}
