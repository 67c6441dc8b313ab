namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>What the user did with a report.</summary>
    public enum ReportInvokeAction
    {
        View,
        Run,
        RunReport,
        Preview,
        PreviewReport
    }
}
