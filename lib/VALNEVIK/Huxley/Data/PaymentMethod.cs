/*
 * Holds a payment method record. The lookup view reads its Type from MethodType, so both names
 * always agree.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PaymentMethod : IPaymentMethod, IPaymentMethodSummary, IPaymentMethodLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Description { get; set; }
        public PaymentType MethodType { get; set; }
        PaymentType IPaymentMethodLookup.Type => MethodType;
    }
}
