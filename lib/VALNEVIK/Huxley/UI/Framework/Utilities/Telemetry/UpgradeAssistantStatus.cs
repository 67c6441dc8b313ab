namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>Whether an older company file passed the upgrade checks.</summary>
    public enum UpgradeAssistantStatus
    {
        Success,
        Fail
    }
}
