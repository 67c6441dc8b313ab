using System.Configuration;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The settings of the program's configuration file (appSettings); a missing setting is off.</summary>
    public class UIConfig : IUIConfig
    {
        /// <summary>The address of the online GST return, to which the company file's id is added.</summary>
        public string NZGstOnlineUrl => ConfigurationManager.AppSettings["NZGstOnlineUrl"] ?? "https://gst-return.example/file/";

        /// <summary>The address of the online super payment service's pages.</summary>
        public string LiveSuperBrowserUrl => ConfigurationManager.AppSettings["LiveSuperBrowserUrl"] ?? "https://super.example/";

        public bool IsTelemetryEnabled => bool.TryParse(ConfigurationManager.AppSettings["IsTelemetryEnabled"], out var enabled) && enabled;
    }
}
