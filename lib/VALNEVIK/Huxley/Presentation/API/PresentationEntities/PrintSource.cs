namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The kind of document a form is printed from.</summary>
    public enum PrintSource
    {
        Invoice,
        TaxInvoice,
        Order,
        Quote,
        TimeBilling
    }
}
