namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The kind of form a sales print run produces.</summary>
    public enum InvoiceType
    {
        Invoice,
        Label,
        PackingSlip,
        MailLabel = Label
    }
}
