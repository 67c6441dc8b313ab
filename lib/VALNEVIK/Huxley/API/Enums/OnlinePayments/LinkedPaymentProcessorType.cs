namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>Who takes an invoice's online payment; a sale stores it as its online payment method (1 = paid online).</summary>
    public enum LinkedPaymentProcessorType
    {
        None = 0,
        Stripe = 1
    }
}
