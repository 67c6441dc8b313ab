using System;
using System.Collections.Generic;
using System.IO;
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

        private static HashSet<string> Load()
        {
            return File.Exists(SettingsPath) ? JsonConvert.DeserializeObject<HashSet<string>>(File.ReadAllText(SettingsPath)) : new HashSet<string>();
        }
    }
}
