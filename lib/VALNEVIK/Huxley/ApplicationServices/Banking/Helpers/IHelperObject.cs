using System;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>What every transaction started from another screen (such as the bank register) is made of: the account, date, number, card, memo and amount.</summary>
    public interface IHelperObject
    {
        int EventAccountId { get; set; }
        DateTime DateOccurred { get; set; }
        string EventId { get; set; }
        int? CardId { get; set; }
        string Memo { get; set; }
        decimal EventAmount { get; set; }
    }
}
