using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>One invoice a payment was applied to, for telemetry.</summary>
    public class InvoicePaymentLineItem
    {
        public int TransactionId { get; set; }
        public Guid? TransactionUid { get; set; }
        public decimal AppliedAmount { get; set; }
        public decimal? DiscountAmount { get; set; }
    }
}
