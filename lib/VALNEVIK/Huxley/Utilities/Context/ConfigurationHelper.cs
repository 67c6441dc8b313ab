using System.Configuration;

namespace VALNEVIK.Huxley.Utilities.Context
{
    public class ConfigurationHelper
    {
        public static ConfigurationHelper Instance { get; } = new ConfigurationHelper();

        /// <summary>The program's whole-number application setting of that key, or the default when it has none or is not a number.</summary>
        public int GetAppSetting(string key, int defaultValue)
        {
            int value;
            return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }

        /// <summary>The program's application setting of that key, or the default when it has none.</summary>
        public static string GetAppSettingStatic(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        /// <summary>The program's yes/no setting of that key, or the default when it has none or it is not true/false.</summary>
        public static bool GetAppSettingStatic(string key, bool defaultValue)
        {
            return bool.TryParse(ConfigurationManager.AppSettings[key], out var value) ? value : defaultValue;
        }
    }
}
