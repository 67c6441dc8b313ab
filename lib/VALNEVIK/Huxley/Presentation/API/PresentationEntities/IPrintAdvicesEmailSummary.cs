using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A payment whose remittance advice is to be e-mailed, with its payee's e-mail addresses.</summary>
    public interface IPrintAdvicesEmailSummary : IPrintAdvicesSummary
    {
        int CardId { get; }
        Guid? Uid { get; }
        string EmailAddress1 { get; }
        string EmailAddress2 { get; }
        string EmailAddress3 { get; }
        string EmailAddress4 { get; }
        string EmailAddress5 { get; }
        string RemittanceStatusDefaultEmail { get; }
    }
}
