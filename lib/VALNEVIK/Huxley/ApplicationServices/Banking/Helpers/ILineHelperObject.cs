namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A transaction started from another screen with the one line it is made of: its account, category, job and tax code.</summary>
    public interface ILineHelperObject : IHelperObject
    {
        int? CategoryId { get; set; }
        int LineAccountId { get; set; }
        int? JobId { get; set; }
        int? TaxCodeId { get; set; }
    }
}
