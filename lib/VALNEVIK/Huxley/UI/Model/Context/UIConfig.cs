using System.Configuration;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The settings of the program's configuration file (appSettings); a missing setting is off.</summary>
    public class UIConfig : IUIConfig
    {
        public bool IsTelemetryEnabled => bool.TryParse(ConfigurationManager.AppSettings["IsTelemetryEnabled"], out var enabled) && enabled;
    }
}
