namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>One line of a receipt: the account the money is allocated to and the amount.</summary>
    public interface ICashReceiptEventLineBase
    {
        int? AccountId { get; set; }
        int? JobId { get; set; }
        decimal Amount { get; set; }
    }
}
