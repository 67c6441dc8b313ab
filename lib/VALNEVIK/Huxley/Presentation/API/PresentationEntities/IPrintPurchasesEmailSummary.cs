namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An open purchase order that can be e-mailed to its supplier.</summary>
    public interface IPrintPurchasesEmailSummary
    {
        int Id { get; }
    }
}
