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

        public static ValnevikUserStorage Current => _current ?? (_current = File.Exists(StoragePath)
            ? JsonConvert.DeserializeObject<ValnevikUserStorage>(File.ReadAllText(StoragePath))
            : new ValnevikUserStorage());

        public string UserName { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StoragePath));
            File.WriteAllText(StoragePath, JsonConvert.SerializeObject(this));
        }

        public void Delete()
        {
            File.Delete(StoragePath);
            _current = new ValnevikUserStorage();
        }
    }
}
