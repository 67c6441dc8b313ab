/*
 * Holds a card's payment particulars: bank details, email, remittance method, card name and
 * number, notes and payment method id. Bank details start as a new object, so each instance owns
 * its own.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.ValueObjects;

namespace VALNEVIK.Huxley.Data
{
    public class CardPaymentDetails : ICardPaymentDetails, IBankPaymentDetails
    {
        public IBankingDetails BankDetails { get; set; } = new BankingDetails();
        public string Email { get; set; }
        public DocumentAction RemittanceMethod { get; set; }
        public string CardName { get; set; }
        public string CardNumber { get; set; }
        public string Notes { get; set; }
        public int PaymentMethodId { get; set; }
    }
}
