/*
 * Persists the library server list as JSON in a per-user application-data file. Reading returns
 * the stored list, or an empty list when the file is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>The network library servers the user added, kept for the user of this computer.</summary>
    public static class LibraryServerListHelper
    {
        private static readonly string CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "LibraryServers.json");

        public static IList<UILibraryServerAddress> GetServersFromCache()
        {
            // An existing file that holds JSON null, or is empty, yields null rather than an empty
            // list.
            return File.Exists(CachePath) ? JsonConvert.DeserializeObject<List<UILibraryServerAddress>>(File.ReadAllText(CachePath)) : new List<UILibraryServerAddress>();
        }

        public static void SetServersToCache(IList<UILibraryServerAddress> servers)
        {
            // The folder is created first because WriteAllText fails when it is missing. The call
            // does nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
            File.WriteAllText(CachePath, JsonConvert.SerializeObject(servers));
        }
    }
}
