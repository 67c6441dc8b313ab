/*
 * Keeps a remembered sign-in as JSON in the user's application data folder, shared through one
 * lazily loaded instance. Load reads the file, or starts empty when there is none, and records the
 * saved user name. Save writes the file and updates that record. Reload copies a fresh load into
 * the same instance, and Delete removes the file and replaces the shared instance.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.UI.Framework
{
    /// <summary>The online sign-in the user asked to be remembered, kept in the user's application data folder.</summary>
    public class ValnevikUserStorage
    {
        private static ValnevikUserStorage _current;

        public static string StoragePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "SignIn.json");

        public static ValnevikUserStorage Current => _current ?? (_current = Load());

        public string UserName { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }

        /// <summary>The user name as last saved, whatever has been set since.</summary>
        [JsonIgnore]
        public string OriginalUserName { get; private set; }

        private static ValnevikUserStorage Load()
        {
            // With no file, the instance is empty: null names and RememberMe false.
            var storage = File.Exists(StoragePath)
                ? JsonConvert.DeserializeObject<ValnevikUserStorage>(File.ReadAllText(StoragePath))
                : new ValnevikUserStorage();
            // OriginalUserName is not serialized, so it has to be set here from the loaded
            // UserName.
            storage.OriginalUserName = storage.UserName;
            return storage;
        }

        /// <summary>Reads the saved sign-in again, dropping unsaved changes.</summary>
        public void Reload()
        {
            // Copying the fields, rather than replacing _current, keeps instances already handed
            // out in step.
            var saved = Load();
            UserName = saved.UserName;
            Password = saved.Password;
            RememberMe = saved.RememberMe;
            OriginalUserName = saved.OriginalUserName;
        }

        public void Save()
        {
            // Creates the Huxley folder on first save and does nothing if it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(StoragePath));
            File.WriteAllText(StoragePath, JsonConvert.SerializeObject(this));
            OriginalUserName = UserName;
        }

        public void Delete()
        {
            File.Delete(StoragePath);
            // Later reads of Current get this empty instance; instances taken earlier keep their
            // old values.
            _current = new ValnevikUserStorage();
        }
    }
}
