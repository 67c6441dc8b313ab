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

        /// <summary>The features of the program's edition that the older-format upgrader may carry over.</summary>
        public int FeatureSetMask => int.TryParse(ConfigurationManager.AppSettings["FeatureSetMask"], out var mask) ? mask : 0;

        /// <summary>Whether older files that use multicurrency may be moved online.</summary>
        public bool AllowV19MulticurrencyMigration => bool.TryParse(ConfigurationManager.AppSettings["AllowV19MulticurrencyMigration"], out var allowed) && allowed;
    }
}
