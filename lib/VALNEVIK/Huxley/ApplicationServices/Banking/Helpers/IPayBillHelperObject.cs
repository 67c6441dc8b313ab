using System;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A payment to a supplier started from another screen (such as the bank register): the amount paid out of the account to the card.</summary>
    public interface IPayBillHelperObject
    {
        int EventAccountId { get; set; }
        DateTime DateOccurred { get; set; }
        string EventId { get; set; }
        int? CardId { get; set; }
        string Memo { get; set; }
        decimal EventAmount { get; set; }
    }
}
