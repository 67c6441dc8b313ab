using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The program's settings, read from its application settings.</summary>
    public class UIConfig : IUIConfig
    {
        public bool IsTelemetryEnabled => bool.TryParse(ConfigurationHelper.GetAppSettingStatic("TelemetryEnabled", "false"), out var enabled) && enabled;
    }
}
