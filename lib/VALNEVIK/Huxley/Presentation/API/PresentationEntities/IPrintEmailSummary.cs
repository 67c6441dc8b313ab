namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A transaction waiting to be e-mailed: its card's addresses, the one it goes to, and its own e-mail text, if any.</summary>
    public interface IPrintEmailSummary
    {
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
