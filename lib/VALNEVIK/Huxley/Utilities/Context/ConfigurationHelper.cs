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

        /// <summary>The program's application setting of that key as the given type, or the default when it has none.</summary>
        public static T GetAppSettingStatic<T>(string key, T defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            return value == null ? defaultValue : (T)System.Convert.ChangeType(value, typeof(T));
        }
    }
}
