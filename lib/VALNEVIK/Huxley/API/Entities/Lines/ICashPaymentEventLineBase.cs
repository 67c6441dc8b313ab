namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>One line of a payment: the account the money is allocated to and the amount.</summary>
    public interface ICashPaymentEventLineBase
    {
        int? AccountId { get; set; }
        int? JobId { get; set; }
        decimal Amount { get; set; }
    }
}
