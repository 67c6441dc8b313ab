using System.Configuration;

namespace VALNEVIK.Huxley.Utilities.Context
{
    public static class ConfigurationHelper
    {
        /// <summary>The program's application setting of that key, or the default when it has none.</summary>
        public static string GetAppSettingStatic(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }
    }
}
