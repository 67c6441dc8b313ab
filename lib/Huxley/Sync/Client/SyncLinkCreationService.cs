using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Huxley.Sync.Client
{
    /// <summary>The link file: "links.json" in the sync folder, one entry for each online file that has a local copy.</summary>
    public class SyncLinkCreationService : ISyncLinkCreationService
    {
        private readonly string _linkFilePath;

        public SyncLinkCreationService() : this(new SyncFileOperations())
        {
        }

        public SyncLinkCreationService(ISyncFileOperations syncFileOperations)
        {
            _linkFilePath = Path.Combine(syncFileOperations.SyncFolderAbsolutePath, "links.json");
        }

        protected List<SyncLink> Load()
        {
            return File.Exists(_linkFilePath) ? JsonConvert.DeserializeObject<List<SyncLink>>(File.ReadAllText(_linkFilePath)) : new List<SyncLink>();
        }

        protected void Save(List<SyncLink> links)
        {
            File.WriteAllText(_linkFilePath, JsonConvert.SerializeObject(links, Formatting.Indented));
        }

        /// <summary>A new link for the online file replaces any earlier one.</summary>
        public void AddSyncLinkEntry(Guid onlineCompanyFileId, Guid dataFileGuid, string localFilePath)
        {
            var links = Load().Where(l => l.OnlineCompanyFileId != onlineCompanyFileId).ToList();
            links.Add(new SyncLink { OnlineCompanyFileId = onlineCompanyFileId, DataFileGuid = dataFileGuid, LocalFilePath = localFilePath });
            Save(links);
        }

        /// <summary>The link of the online file, or of the local file, goes.</summary>
        public void RemoveSyncLinkEntry(Guid onlineCompanyFileId, string localFilePath)
        {
            Save(Load().Where(l => l.OnlineCompanyFileId != onlineCompanyFileId && !string.Equals(l.LocalFilePath, localFilePath, StringComparison.OrdinalIgnoreCase)).ToList());
        }

        public void UpdateLastSynced(Guid onlineCompanyFileId, DateTime lastSynced)
        {
            var links = Load();
            foreach (var link in links.Where(l => l.OnlineCompanyFileId == onlineCompanyFileId))
            {
                link.LastSynced = lastSynced;
            }
            Save(links);
        }
    }
}
