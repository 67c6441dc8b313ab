using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.Context;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The program's settings, read from its application settings.</summary>
    public class UIConfig : IUIConfig
    {
        /// <summary>The address of the online GST return, to which the company file's id is added.</summary>
        public string NZGstOnlineUrl => ConfigurationHelper.GetAppSettingStatic("NZGstOnlineUrl", "https://gst-return.example/file/");

        public bool IsTelemetryEnabled => bool.TryParse(ConfigurationHelper.GetAppSettingStatic("TelemetryEnabled", "false"), out var enabled) && enabled;
    }
}
