using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The telemetry event of a customer payment applied to invoices.</summary>
    public class InvoicePaymentTrackableModel
    {
        public int? TransactionId { get; set; }
        public Guid? TransactionUid { get; set; }
        public decimal Amount { get; set; }
        public List<InvoicePaymentLineItem> LinkedTransactions { get; set; }
    }
}
