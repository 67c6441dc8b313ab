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

        /// <summary>Records the report run, whether it was a customised one and how many records it covered.</summary>
        public static void Track(string reportName, string action, bool isCustomised, int recordCount)
        {
            var trackable = new TrackableMetricsCollection()
                .Include("ReportName", reportName)
                .Include("Action", action)
                .Include("IsCustomised", isCustomised.ToString())
                .Include("RecordCount", recordCount.ToString())
                .Build("Report", reportName);
            TelemetrySink.Track(trackable);
        }
    }
}
