using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customer whose statement can be e-mailed: the card's addresses and its own statement e-mail text, if any.</summary>
    public interface IPrintStatementsEmailSummary
    {
        int Id { get; }
        Guid? PayeeUID { get; }
        string Payee { get; }
        decimal BalanceDue { get; }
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
