namespace VALNEVIK.Huxley.API.ValueObjects
{
    /// <summary>How a card pays or is paid.</summary>
    public interface IPaymentDetails
    {
        IBankingDetails BankDetails { get; }
        string Email { get; set; }
        VALNEVIK.Huxley.API.Enums.DocumentAction RemittanceMethod { get; set; }
        int PaymentMethodId { get; set; }
        string Notes { get; set; }
    }
}
