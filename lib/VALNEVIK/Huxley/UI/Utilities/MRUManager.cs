/*
 * Keeps the recent company files list as indented JSON. Each change reads the whole file through
 * GetList, edits the list in memory and rewrites the file. Nothing is cached between calls, so the
 * file is the only state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>The user's recently opened company files, newest first, kept in a JSON file in the user's application data.</summary>
    public class MRUManager : IMRUManager
    {
        /// <summary>
        /// Add trims the list to this many entries, dropping the oldest from the end.
        /// </summary>
        private const int MaximumFiles = 10;
        /// <summary>
        /// One shared instance is reached through GetInstance. It holds no fields, so every
        /// instance would behave the same.
        /// </summary>
        private static readonly MRUManager _instance = new MRUManager();

        public static MRUManager GetInstance() => _instance;

        public static string ListPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "RecentFiles.json");

        public IEnumerable<CompanyFileInformation> GetList()
        {
            return File.Exists(ListPath)
                ? JsonConvert.DeserializeObject<List<CompanyFileInformation>>(File.ReadAllText(ListPath))
                : new List<CompanyFileInformation>();
        }

        /// <summary>Puts the file first, replacing an older entry of the same name.</summary>
        public void Add(CompanyFileInformation file)
        {
            // With ten entries and a new name, the insert makes eleven and RemoveRange(10, 1)
            // drops the last. Re-adding a listed name first removes it, ignoring case, so the
            // count stays the same.
            var files = new List<CompanyFileInformation>(GetList());
            files.RemoveAll(f => string.Equals(f.CompanyFileName, file.CompanyFileName, StringComparison.OrdinalIgnoreCase));
            files.Insert(0, file);
            if (files.Count > MaximumFiles)
            {
                files.RemoveRange(MaximumFiles, files.Count - MaximumFiles);
            }
            Save(files);
        }

        public void Remove(CompanyFileInformation file)
        {
            var files = new List<CompanyFileInformation>(GetList());
            // Every entry with the file's name is removed. A name that isn't listed leaves the
            // list as it was, but the file is still rewritten.
            files.RemoveAll(f => f.CompanyFileName == file.CompanyFileName);
            Save(files);
        }

        private static void Save(List<CompanyFileInformation> files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ListPath));
            File.WriteAllText(ListPath, JsonConvert.SerializeObject(files, Formatting.Indented));
        }
    }
}
