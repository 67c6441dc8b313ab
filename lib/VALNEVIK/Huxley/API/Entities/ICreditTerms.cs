using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Terms of credit: when payment is due, and the discount and charge for paying early or late.</summary>
    public interface ICreditTerms
    {
        PaymentTermsType PaymentType { get; set; }
        int NumberOfDaysForBalanceDue { get; set; }
        int NumberOfDaysForDiscount { get; set; }
        decimal DiscountForEarlyPayment { get; set; }
        decimal ChargeForLatePayment { get; set; }
    }
}
