using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>Keeps the online file list in the user's application data, read and written by one thread at a time (the library's background load and its window's thread both do).</summary>
    public class LibraryOnlineFileInfoCache : ILibraryOnlineFileInfoCache
    {
        private static readonly string CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "OnlineFiles.json");

        private static readonly object CacheLock = new object();

        public IEnumerable<CloudFileDisplayInfo> GetCachedOnlineFileInfo()
        {
            lock (CacheLock)
            {
                return File.Exists(CachePath) ? JsonConvert.DeserializeObject<List<CloudFileDisplayInfo>>(File.ReadAllText(CachePath)) : new List<CloudFileDisplayInfo>();
            }
        }

        public void CacheOnlineFileInfo(IEnumerable<CloudFileDisplayInfo> files)
        {
            lock (CacheLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
                File.WriteAllText(CachePath, JsonConvert.SerializeObject(files));
            }
        }
    }
}
