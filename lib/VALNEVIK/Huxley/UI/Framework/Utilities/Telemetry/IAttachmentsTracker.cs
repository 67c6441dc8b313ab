/*
 * Sends a caller-filled metrics collection as an attachment event with the given name.
 */
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    public interface IAttachmentsTracker
    {
        void Track(TrackableMetricsCollection metrics, string eventName);
    }
}
