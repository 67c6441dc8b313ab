using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The details of a secure invoicing step sent as telemetry.</summary>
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
