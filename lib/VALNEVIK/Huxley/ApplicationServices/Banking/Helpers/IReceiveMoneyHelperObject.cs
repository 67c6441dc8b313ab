using System;

namespace VALNEVIK.Huxley.ApplicationServices.Banking.Helpers
{
    /// <summary>What a receipt is to be made of when another screen (such as bank feed matching) starts one.</summary>
    public interface IReceiveMoneyHelperObject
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
