using System;
using System.IO;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>A value kept as a JSON file among the user's (or all users') application settings; none until first saved.</summary>
    public abstract class UserSettingsStorageBase<T> where T : class
    {
        private readonly string _path;

        protected UserSettingsStorageBase(string fileName, bool currentUser)
        {
            var folder = Environment.GetFolderPath(currentUser ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.CommonApplicationData);
            _path = Path.Combine(folder, "Huxley", fileName);
        }

        public T Load()
        {
            return File.Exists(_path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(_path)) : null;
        }

        public void Save(T item)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(item));
        }
    }
}
