using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A bill, order or quote waiting to be e-mailed, with its supplier's card addresses and its own e-mail text, if any.</summary>
    public interface IPrintPurchasesEmailSummary
    {
        int Id { get; }
        int CardId { get; }
        Guid Uid { get; }
        PrintSource Type { get; }
        string PurchaseNumber { get; }
        DateTime Date { get; }
        string SupplierName { get; }
        decimal Amount { get; }
        string EmailSubject { get; set; }
        string EmailBody { get; set; }
        string EmailAddress1 { get; set; }
        string EmailAddress2 { get; set; }
        string EmailAddress3 { get; set; }
        string EmailAddress4 { get; set; }
        string EmailAddress5 { get; set; }
        string EmailTo { get; set; }
    }
}
