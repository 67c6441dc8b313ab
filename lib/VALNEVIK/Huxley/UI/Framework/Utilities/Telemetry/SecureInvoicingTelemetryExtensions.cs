using System;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    public static class SecureInvoicingTelemetryExtensions
    {
        public static void TrackSecureInvoicing(this ITelemetryTracker tracker, SecureInvoicingTrackableModel model)
        {
            tracker.Track(new TrackableMetricsCollection()
                .Include("FEATURE_ID", model.FeatureId)
                .Include("EmailMethod", model.EmailMethod?.ToString())
                .Include("INVOICE_ID", model.InvoiceId?.ToString())
                .Include("ACTION_STATUS", model.ActionStatus?.ToString())
                .Include("GRACE_PERIOD_END_DATE", model.GracePeriodEndDate?.ToString("o"))
                .Build("SecureInvoicing", model.FeatureReference));
        }

        public static void TrackSecureInvoicingDoNotAskAgain(this ITelemetryTracker tracker, DateTime? gracePeriodEndDate, string window)
        {
            tracker.Track(new TrackableMetricsCollection()
                .Include("GRACE_PERIOD_END_DATE", gracePeriodEndDate?.ToString("o"))
                .Include("WINDOW", window)
                .Build("SecureInvoicing", "DoNotAskAgain"));
        }
    }
}
