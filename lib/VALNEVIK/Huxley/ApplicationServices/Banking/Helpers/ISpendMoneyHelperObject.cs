using System;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>What a payment is to be made of when another screen (such as the bank register) starts one.</summary>
    public interface ISpendMoneyHelperObject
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
        string Text01 { get; set; }
    }
}
