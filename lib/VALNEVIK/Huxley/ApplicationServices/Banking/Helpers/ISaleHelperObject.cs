using System;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A sale paid as it is made, started from another screen (such as the bank register): the customer, the amount received into the account and the line it is sold on.</summary>
    public interface ISaleHelperObject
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
