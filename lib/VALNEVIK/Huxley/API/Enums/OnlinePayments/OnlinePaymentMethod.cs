namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>Whether an invoice can be paid online (the invoice's stored OnlinePaymentMethod number).</summary>
    public enum OnlinePaymentMethod
    {
        Disabled = 0,
        Enabled = 1
    }
}
