using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>The user's recently opened company files, kept in a JSON file in the user's application data.</summary>
    public class MRUManager : IMRUManager
    {
        private const int MaximumFiles = 10;
        private static MRUManager _instance;
        private readonly string _path;
        private readonly List<CompanyFileInformation> _files;

        public MRUManager(string path)
        {
            _path = path;
            _files = File.Exists(path) ? JsonConvert.DeserializeObject<List<CompanyFileInformation>>(File.ReadAllText(path)) ?? new List<CompanyFileInformation>() : new List<CompanyFileInformation>();
        }

        public static MRUManager GetInstance()
        {
            return _instance ?? (_instance = new MRUManager(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "RecentFiles.json")));
        }

        public IList<CompanyFileInformation> GetList()
        {
            return _files.ToList();
        }

        /// <summary>Puts the file first, replacing an older entry of the same name.</summary>
        public void Add(CompanyFileInformation file)
        {
            _files.RemoveAll(f => string.Equals(f.CompanyFileName, file.CompanyFileName, StringComparison.OrdinalIgnoreCase));
            _files.Insert(0, file);
            if (_files.Count > MaximumFiles)
            {
                _files.RemoveRange(MaximumFiles, _files.Count - MaximumFiles);
            }
            Save();
        }

        public void Remove(CompanyFileInformation file)
        {
            _files.RemoveAll(f => f.CompanyFileName == file.CompanyFileName);
            Save();
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(_files, Formatting.Indented));
        }
    }
}
