namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A payment line allocated to an account, with its tax code and memo.</summary>
    public interface ICashPaymentEventLine : ICashPaymentEventLineBase
    {
        int? TaxCodeId { get; set; }
        string Memo { get; set; }
    }
}
