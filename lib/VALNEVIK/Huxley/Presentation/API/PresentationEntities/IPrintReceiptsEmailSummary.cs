using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A receipt waiting to be e-mailed, with its payer's card addresses and its own e-mail text, if any.</summary>
    public interface IPrintReceiptsEmailSummary
    {
        int Id { get; }
        int CardId { get; }
        Guid? Uid { get; }
        string ReceiptNumber { get; }
        PrintingReceiptType ReceiptType { get; }
        string Payor { get; }
        decimal Amount { get; }
        string EmailSubject { get; set; }
        string EmailBody { get; set; }
        string EmailAddress1 { get; }
        string EmailAddress2 { get; }
        string EmailAddress3 { get; }
        string EmailAddress4 { get; }
        string EmailAddress5 { get; }
        string EmailTo { get; set; }
    }
}
