/*
 * Reads four settings from the appSettings section of the program's configuration file each time
 * one is requested. Three are returned as strings, and SqlExpressAllowed is parsed as a boolean.
 */
using System.Configuration;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The settings of the program's configuration file (appSettings); a missing one is empty.</summary>
    public class HuxleyConfigurationSettings : IHuxleyConfigurationSettings
    {
        public string ValnevikReportUrl => ConfigurationManager.AppSettings["ValnevikReportUrl"];

        public string StpPayEventStatusUrl => ConfigurationManager.AppSettings["StpPayEventStatusUrl"];

        public string AppConnectionsUrl => ConfigurationManager.AppSettings["AppConnectionsUrl"];

        /// <summary>
        /// The value must parse as a boolean and be true. A missing or unparsable value such as
        /// "yes" gives false, while "True" or "true" gives true.
        /// </summary>
        public bool SqlExpressAllowed => bool.TryParse(ConfigurationManager.AppSettings["SqlExpressAllowed"], out var allowed) && allowed;
    }
}
