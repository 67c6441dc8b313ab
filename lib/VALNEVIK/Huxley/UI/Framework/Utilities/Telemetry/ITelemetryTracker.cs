using System.Collections.Generic;
using VALNEVIK.Hubble.SDK.Models;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    public interface ITelemetryTracker
    {
        void Track(Trackable trackable);
        void TrackTransaction(TrackableMetricValue.TransactionAction action, IDictionary<string, string> properties);
    }
}
