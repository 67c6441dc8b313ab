using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>The list of recently opened company files, kept in the user's application data folder.</summary>
    public class MRUManager : IMRUManager
    {
        private static readonly MRUManager _instance = new MRUManager();

        public static MRUManager GetInstance() => _instance;

        public static string ListPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "RecentFiles.json");

        public IEnumerable<CompanyFileInformation> GetList()
        {
            return File.Exists(ListPath)
                ? JsonConvert.DeserializeObject<List<CompanyFileInformation>>(File.ReadAllText(ListPath))
                : new List<CompanyFileInformation>();
        }
    }
}
