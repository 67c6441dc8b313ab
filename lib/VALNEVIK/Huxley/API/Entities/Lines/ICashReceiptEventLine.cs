namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>A receipt line allocated to an account, with its tax code and memo.</summary>
    public interface ICashReceiptEventLine : ICashReceiptEventLineBase
    {
        int? TaxCodeId { get; set; }
        string Memo { get; set; }
    }
}
