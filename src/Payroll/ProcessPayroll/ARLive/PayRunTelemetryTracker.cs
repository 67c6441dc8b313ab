/*
 * Sends a pay run record event to telemetry, tagged with the company data file and the user taken
 * from the controller's context. The constructor either takes a tracker or builds one from the
 * Huxley version and the telemetry setting, so tests can pass in a fake.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

    public class PayRunTelemetryTracker
    {
        // Making this public for testing purposes. Could make an internal constructor too but its the same thing.
        public PayRunTelemetryTracker(
            IController controller,
            ITelemetryTracker telemetryTracker = null)
        {
            this._controller = controller;

            var huxleyVersion = this._controller?.Context?.CloudContext?.HuxleyVersion;
            // A missing controller, context or config, or a null setting, all give false, so
            // telemetry is off unless it is set.
            var isTelemetryEnabled = (this._controller?.Context?.Config?.IsTelemetryEnabled).GetValueOrDefault(false);

            this._telemetryTracker = telemetryTracker ?? new TelemetryTracker(
                huxleyVersion,
                isTelemetryEnabled);
        }

        public void TrackPayRunRecord()
        {
            // Either id may be null when any link in its context chain is missing.
            this._telemetryTracker.TrackPayRunRecored(
               new PayrunRecordTrackableModel {
                    CompanyDataFileId = this._controller?.Context?.CompanyLicence?.DataFileGuid, 
                    UserId = this._controller?.Context?.CloudContext?.MyUserId 
               });
        }

        private readonly ITelemetryTracker _telemetryTracker;

        private IController _controller { get; set; }
    }
}
