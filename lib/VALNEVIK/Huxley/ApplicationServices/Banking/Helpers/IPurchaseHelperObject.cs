using System;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A purchase paid as it is made, started from another screen (such as the bank register): the supplier, the amount paid out of the account and the line it is bought on.</summary>
    public interface IPurchaseHelperObject
    {
        int EventAccountId { get; set; }
        DateTime DateOccurred { get; set; }
        int? CategoryId { get; set; }
        string EventId { get; set; }
        int? CardId { get; set; }
        string Memo { get; set; }
        decimal EventAmount { get; set; }
        int LineAccountId { get; set; }
        int? JobId { get; set; }
        int? TaxCodeId { get; set; }
    }
}
