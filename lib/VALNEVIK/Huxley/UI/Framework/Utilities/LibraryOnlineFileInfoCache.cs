using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>Keeps the online file list in the user's application data.</summary>
    public class LibraryOnlineFileInfoCache : ILibraryOnlineFileInfoCache
    {
        private static readonly string CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Huxley", "OnlineFiles.json");

        public IEnumerable<CloudFileDisplayInfo> GetCachedOnlineFileInfo()
        {
            return File.Exists(CachePath) ? JsonConvert.DeserializeObject<List<CloudFileDisplayInfo>>(File.ReadAllText(CachePath)) : new List<CloudFileDisplayInfo>();
        }

        public void CacheOnlineFileInfo(IEnumerable<CloudFileDisplayInfo> files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
            File.WriteAllText(CachePath, JsonConvert.SerializeObject(files));
        }
    }
}
