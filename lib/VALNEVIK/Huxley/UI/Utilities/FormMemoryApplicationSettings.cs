/*
 * Loads a JSON dictionary of named settings from the user's application data when the object is
 * constructed, and Save writes the whole dictionary back. Changes to MiscSettings therefore last
 * only once Save is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>Settings the program remembers for the user of this computer, kept in the user's application data.</summary>
    public class FormMemoryApplicationSettings
    {
        private static readonly string SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "FormMemory.json");

        public FormMemoryApplicationSettings()
        {
            // With no file the dictionary starts empty. Json.NET returns whole numbers as long and
            // nested objects as JObject, so readers must convert the values they get.
            MiscSettings = File.Exists(SettingsPath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(SettingsPath)) : new Dictionary<string, object>();
        }

        public Dictionary<string, object> MiscSettings { get; }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath));
            File.WriteAllText(SettingsPath, JsonConvert.SerializeObject(MiscSettings));
        }
    }
}
