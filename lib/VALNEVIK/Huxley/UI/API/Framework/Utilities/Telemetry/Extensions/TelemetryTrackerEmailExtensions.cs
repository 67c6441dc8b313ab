/*
 * Adds e-mail telemetry calls to ITelemetryTracker. Each one fills a metrics collection with
 * string observations, builds it under the Email group and passes it to Track.
 */
using VALNEVIK.Hubble.SDK.Models;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions
{
    public static class TelemetryTrackerEmailExtensions
    {
        /// <summary>
        /// Absent nullable IDs become null observations through ?.ToString(), while the enums and
        /// the bool are sent as their ToString text. model must not be null.
        /// </summary>
        public static void TrackEmailInvoice(this ITelemetryTracker tracker, EmailInvoiceTrackableModel model)
        {
            tracker.Track(new TrackableMetricsCollection()
                .Include("COMPANY_DATAFILE_ID", model.CompanyDataFileId?.ToString())
                .Include("INVOICE_ID", model.InvoiceId?.ToString())
                .Include("EmailMethod", model.EmailMethod.ToString())
                .Include("ACTION_STATUS", model.ActionStatus.ToString())
                .Include("IS_SMS_NOTIFICATION_CHECKED", model.IsSmsNotificationChecked.ToString())
                .Build("Email", "EmailInvoice"));
        }

        /// <summary>
        /// count is sent as its decimal text, for example 25 becomes "25".
        /// </summary>
        public static void TrackEmailBatchQueing(this ITelemetryTracker tracker, string batchId, int count)
        {
            tracker.Track(new TrackableMetricsCollection()
                .Include("BATCH_ID", batchId)
                .Include("BATCH_SIZE", count.ToString())
                .Build("Email", "EmailBatchQueued"));
        }
    }
}
