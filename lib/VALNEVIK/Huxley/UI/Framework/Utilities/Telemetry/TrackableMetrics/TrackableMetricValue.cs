namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The fixed values telemetry events carry.</summary>
    public static class TrackableMetricValue
    {
        public enum TransactionAction
        {
            SaveTransaction
        }
    }
}
