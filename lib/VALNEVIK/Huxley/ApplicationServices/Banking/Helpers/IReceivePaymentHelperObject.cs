using System;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>A customer's payment started from another screen (such as the bank register): the amount received into the account from the card.</summary>
    public interface IReceivePaymentHelperObject
    {
        int EventAccountId { get; set; }
        DateTime DateOccurred { get; set; }
        string EventId { get; set; }
        int? CardId { get; set; }
        string Memo { get; set; }
        decimal EventAmount { get; set; }
    }
}
