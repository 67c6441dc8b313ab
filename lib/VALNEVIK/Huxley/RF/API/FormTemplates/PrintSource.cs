namespace VALNEVIK.Huxley.RF.API.FormTemplates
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
