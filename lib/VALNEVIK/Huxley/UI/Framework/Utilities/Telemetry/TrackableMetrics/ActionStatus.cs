namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>How a tracked action ended.</summary>
    public enum ActionStatus
    {
        Successful,
        Failed,
        UsedNative
    }
}
