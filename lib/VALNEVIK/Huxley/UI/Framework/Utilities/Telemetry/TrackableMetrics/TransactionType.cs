namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The kind of transaction telemetry reports.</summary>
    public enum TransactionType
    {
        InvoicePayment,
        Sale,
        Invoice
    }
}
