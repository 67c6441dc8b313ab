/*
 * Forwards attachment telemetry. Callers fill a metrics collection, and Track builds it under the
 * Attachments group with the given event name and sends it through the injected tracker.
 */
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>Sends attachment events through a telemetry tracker, each named by what happened.</summary>
    public class AttachmentsTracker : IAttachmentsTracker
    {
        private readonly ITelemetryTracker _telemetryTracker;

        public AttachmentsTracker(ITelemetryTracker telemetryTracker)
        {
            _telemetryTracker = telemetryTracker;
        }

        public void Track(TrackableMetricsCollection metrics, string eventName)
        {
            _telemetryTracker.Track(metrics.Build("Attachments", eventName));
        }
    }
}
