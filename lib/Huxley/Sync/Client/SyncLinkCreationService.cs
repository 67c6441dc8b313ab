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

        /// <summary>The links are this computer's, whichever company file is open.</summary>
        public SyncLinkCreationService(VALNEVIK.Huxley.Services.Core.CompanyFileDatabase database) : this()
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

        /// <summary>A new link for the online file replaces any earlier one of that file or of that copy.</summary>
        public void AddSyncLinkEntry(Guid onlineCompanyFileId, Guid dataFileGuid, string localFilePath)
        {
            var links = Load().Where(l => l.OnlineCompanyFileId != onlineCompanyFileId && !string.Equals(l.LocalFilePath, localFilePath, StringComparison.OrdinalIgnoreCase)).ToList();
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
    

        public string GetLocalFilePathForOnlineFile(Guid onlineCompanyFileId)
        {
            return Load().FirstOrDefault(l => l.OnlineCompanyFileId == onlineCompanyFileId)?.LocalFilePath;
        }

        /// <summary>The online file the local file is a copy of; refused for a file that is no copy.</summary>
        public Guid GetCompanyFileGuidForLocalFile(string localFilePath)
        {
            var link = LinkOf(localFilePath);
            if (link == null)
            {
                throw new ArgumentException("The file is not a copy of an online company file.", nameof(localFilePath));
            }
            return link.OnlineCompanyFileId;
        }

        public bool IsSyncEnabled(string localFilePath)
        {
            return LinkOf(localFilePath) != null;
        }

        public bool IsCompanyFileCheckedOut(string localFilePath)
        {
            return LinkOf(localFilePath)?.IsCheckedOut ?? false;
        }

        public bool GetOnlineCompanyFileCheckOutStatus(Guid onlineCompanyFileId)
        {
            return Load().Any(l => l.OnlineCompanyFileId == onlineCompanyFileId && l.IsCheckedOut);
        }

        public int GetOnlineCompanyFileCheckOutRevision(Guid onlineCompanyFileId)
        {
            return Load().FirstOrDefault(l => l.OnlineCompanyFileId == onlineCompanyFileId)?.CheckOutRevision ?? 0;
        }

        /// <summary>The local copy is checked out at that revision of the online file.</summary>
        public void CheckOutOnlineFile(Guid onlineCompanyFileId, int checkOutRevision)
        {
            var links = Load();
            foreach (var link in links.Where(l => l.OnlineCompanyFileId == onlineCompanyFileId))
            {
                link.CheckOutRevision = checkOutRevision;
            }
            Save(links);
            SetCheckedOut(onlineCompanyFileId, true);
        }

        public void CheckInOnlineFile(Guid onlineCompanyFileId)
        {
            SetCheckedOut(onlineCompanyFileId, false);
        }

        public void UndoCheckOutOnlineFile(Guid onlineCompanyFileId)
        {
            SetCheckedOut(onlineCompanyFileId, false);
        }

        private void SetCheckedOut(Guid onlineCompanyFileId, bool checkedOut)
        {
            var links = Load();
            foreach (var link in links.Where(l => l.OnlineCompanyFileId == onlineCompanyFileId))
            {
                link.IsCheckedOut = checkedOut;
            }
            Save(links);
        }

        /// <summary>The online file the local file of that data file is a copy of; Guid.Empty for none.</summary>
        public Guid GetCompanyFileGuidForDataFileGuid(Guid dataFileGuid)
        {
            return Load().FirstOrDefault(l => l.DataFileGuid == dataFileGuid)?.OnlineCompanyFileId ?? Guid.Empty;
        }

        public bool IsAutoSyncEnabled(Guid onlineCompanyFileId)
        {
            return Load().Any(l => l.OnlineCompanyFileId == onlineCompanyFileId && l.AutoSync);
        }

        public int GetIntervalForOnlineFile(Guid onlineCompanyFileId)
        {
            return Load().FirstOrDefault(l => l.OnlineCompanyFileId == onlineCompanyFileId)?.Interval ?? 0;
        }

        /// <summary>Whether a link's local file has that name (without its extension).</summary>
        public bool HasExistingSyncLinkEntry(string companyFileName)
        {
            return Load().Any(l => string.Equals(Path.GetFileNameWithoutExtension(l.LocalFilePath), companyFileName, StringComparison.OrdinalIgnoreCase));
        }

        private SyncLink LinkOf(string localFilePath)
        {
            return Load().FirstOrDefault(l => string.Equals(Path.GetFullPath(l.LocalFilePath), Path.GetFullPath(localFilePath), StringComparison.OrdinalIgnoreCase));
        }
    }
}
