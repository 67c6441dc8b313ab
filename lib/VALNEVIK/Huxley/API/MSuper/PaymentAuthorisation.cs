/*
 * Settable holder of an authentication token and an authorisation code.
 */
namespace VALNEVIK.Huxley.API.MSuper
{
    public class PaymentAuthorisation : IPaymentAuthorisation
    {
        public string AuthenticationToken { get; set; }
        public string AuthorisationCode { get; set; }
    }
}
