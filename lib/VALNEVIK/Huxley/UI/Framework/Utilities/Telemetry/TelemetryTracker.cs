using System.Collections.Generic;
using VALNEVIK.Hubble.SDK.Models;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>Passes telemetry events, marked with the program's version, to the sink when telemetry is on.</summary>
    public class TelemetryTracker : ITelemetryTracker
    {
        private readonly string _huxleyVersion;
        private readonly bool _isTelemetryEnabled;

        public TelemetryTracker(string huxleyVersion, bool isTelemetryEnabled)
        {
            _huxleyVersion = huxleyVersion;
            _isTelemetryEnabled = isTelemetryEnabled;
        }

        public void Track(Trackable trackable)
        {
            if (!_isTelemetryEnabled)
            {
                return;
            }
            trackable.Observations["HUXLEY_VERSION"] = _huxleyVersion;
            TelemetrySink.Track(trackable);
        }

        public void TrackTransaction(TrackableMetricValue.TransactionAction action, IDictionary<string, string> properties)
        {
            Track(new Trackable("Transaction", action.ToString(), properties));
        }
    }
}
