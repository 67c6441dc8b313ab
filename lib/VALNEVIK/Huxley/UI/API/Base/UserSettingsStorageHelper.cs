using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>
    /// Keeps, for the user of this computer, which messages are not to be shown again, by message
    /// and key (such as a company file's id), in a settings file of the user's application data.
    /// </summary>
    public static class UserSettingsStorageHelper
    {
        private static readonly string SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "MessageSettings.json");

        public static bool GetShowMessageSetting(MessageOptionType type, string key)
        {
            return Load().Contains(type + "|" + key);
        }

        public static void SetShowMessageSetting(MessageOptionType type, string key)
        {
            var settings = Load();
            if (settings.Add(type + "|" + key))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
                File.WriteAllText(SettingsPath, JsonConvert.SerializeObject(settings));
            }
        }

        /// <summary>A number kept for the message and key (such as how often something was done), 0 when none is kept.</summary>
        public static int GetShowMessageIntSetting(MessageOptionType type, string key)
        {
            var prefix = type + "|" + key + "=";
            var entry = Load().FirstOrDefault(s => s.StartsWith(prefix));
            return entry == null ? 0 : int.Parse(entry.Substring(prefix.Length));
        }

        /// <summary>The text kept for the message and key (such as the user's answer), null when none is kept.</summary>
        public static string GetShowMessageStringSetting(MessageOptionType type, string key)
        {
            var prefix = type + "|" + key + "=";
            return Load().FirstOrDefault(s => s.StartsWith(prefix))?.Substring(prefix.Length);
        }

        public static void SetShowMessageSetting(MessageOptionType type, string key, int value)
        {
            var prefix = type + "|" + key + "=";
            var settings = Load();
            settings.RemoveWhere(s => s.StartsWith(prefix));
            settings.Add(prefix + value);
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            File.WriteAllText(SettingsPath, JsonConvert.SerializeObject(settings));
        }

        /// <summary>Keeps a text for the message and key (such as the user's answer), replacing the one kept.</summary>
        public static void SetShowMessageSetting(MessageOptionType type, string key, string value)
        {
            var prefix = type + "|" + key + "=";
            var settings = Load();
            settings.RemoveWhere(s => s.StartsWith(prefix));
            settings.Add(prefix + value);
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            File.WriteAllText(SettingsPath, JsonConvert.SerializeObject(settings));
        }

        private static HashSet<string> Load()
        {
            return File.Exists(SettingsPath) ? JsonConvert.DeserializeObject<HashSet<string>>(File.ReadAllText(SettingsPath)) : new HashSet<string>();
        }
    }
}
