namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The program's settings from its configuration file.</summary>
    public interface IUIConfig
    {
        bool IsTelemetryEnabled { get; }
        int FeatureSetMask { get; }
        bool AllowV19MulticurrencyMigration { get; }
        string NZGstOnlineUrl { get; }
        string LiveSuperBrowserUrl { get; }
    }
}
