using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>A step of securing an invoice for sending: how it was sent and how it ended.</summary>
    public class SecureInvoicingTrackableModel
    {
        public string FeatureReference { get; set; }
        public EmailMethods? EmailMethod { get; set; }
        public Guid? InvoiceId { get; set; }
        public ActionStatus? ActionStatus { get; set; }
        public DateTime? GracePeriodEndDate { get; set; }
        public string FeatureId { get; set; }
    }
}
