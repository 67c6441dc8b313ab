using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>Records which reports are run and how.</summary>
    public static class ReportTracker
    {
        public static void Track(string reportName, string action)
        {
            var trackable = new TrackableMetricsCollection()
                .Include("ReportName", reportName)
                .Include("Action", action)
                .Build("Report", reportName);
            TelemetrySink.Track(trackable);
        }
    }
}
