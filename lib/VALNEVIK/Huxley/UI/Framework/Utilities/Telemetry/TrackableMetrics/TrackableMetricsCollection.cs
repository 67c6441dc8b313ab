using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The observations gathered for a telemetry event before it is built.</summary>
    public class TrackableMetricsCollection
    {
        public IDictionary<string, string> Observations { get; } = new Dictionary<string, string>();
    }
}
