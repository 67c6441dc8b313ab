namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The program's own settings.</summary>
    public interface IUIConfig
    {
        bool IsTelemetryEnabled { get; }
        string NZGstOnlineUrl { get; }
    }
}
