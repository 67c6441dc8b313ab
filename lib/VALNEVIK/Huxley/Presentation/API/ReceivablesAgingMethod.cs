namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>How sales are aged: by days since the invoice date, or by days overdue under the invoice's terms.</summary>
    public enum ReceivablesAgingMethod
    {
        Standard = 0,
        PastDue = 1,
        StandardBasedOnInvoiceDate = Standard,
        UsingInvoiceTerms = PastDue,
    }
}
