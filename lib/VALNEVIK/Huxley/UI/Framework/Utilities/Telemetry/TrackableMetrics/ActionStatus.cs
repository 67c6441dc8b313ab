namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>What became of an attempt to send a document, as telemetry reports it.</summary>
    public enum ActionStatus
    {
        UsedNative,
        Successful,
        Failed
    }
}
