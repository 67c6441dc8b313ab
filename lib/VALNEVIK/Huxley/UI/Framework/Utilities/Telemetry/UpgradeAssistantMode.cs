namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>Whether an older company file is upgraded to a file on this computer or online.</summary>
    public enum UpgradeAssistantMode
    {
        Local,
        Cloud
    }
}
