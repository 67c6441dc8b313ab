/*
 * Holds what a transaction saved from an in-tray document was saved with: the document and
 * business event ids, the channel, whether it was a spend money or bill transaction, the
 * supplier's business and invoice numbers, and the three amounts. The invoice dates are kept as
 * strings exactly as given, not parsed.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The values a transaction recorded from an in-tray document was saved with, as telemetry reports them.</summary>
    public class SavedFromInTrayTrackableModel
    {
        public enum TransactionType
        {
            SpendMoney,
            BillTransaction
        }

        public string DocumentId { get; set; }
        public string BusinessEventUid { get; set; }
        public string InTrayChannel { get; set; }
        public TransactionType TxnType { get; set; }
        public string BusinessNumber { get; set; }
        public string SupplierInvoiceNumber { get; set; }
        public string InvoiceDate { get; set; }
        public string InvoiceDueDate { get; set; }
        public decimal TaxExclusiveAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TaxInclusiveAmount { get; set; }
    }
}
