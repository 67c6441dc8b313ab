namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>The addresses and switches of the program's configuration.</summary>
    public interface IHuxleyConfigurationSettings
    {
        string ValnevikReportUrl { get; }
        bool SqlExpressAllowed { get; }
        string StpPayEventStatusUrl { get; }
        string AppConnectionsUrl { get; }
    }
}
