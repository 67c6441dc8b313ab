/*
 * Holds payment terms. By default the balance is due within a given number of days, 30, with no
 * early-payment discount or late charge until these are set.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class CreditTerms : ICreditTerms, ITerm
    {
        public PaymentTermsType PaymentType { get; set; } = PaymentTermsType.InAGivenNumberOfDays;
        public int NumberOfDaysForBalanceDue { get; set; } = 30;
        public int NumberOfDaysForDiscount { get; set; }
        public decimal DiscountForEarlyPayment { get; set; }
        public decimal ChargeForLatePayment { get; set; }
    }
}
