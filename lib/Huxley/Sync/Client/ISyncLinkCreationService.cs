using System;

namespace Huxley.Sync.Client
{
    /// <summary>Records which online company file a local file was checked out from.</summary>
    public interface ISyncLinkCreationService
    {
        void AddSyncLinkEntry(Guid onlineCompanyFileId, Guid dataFileGuid, string localFilePath);
        void RemoveSyncLinkEntry(Guid onlineCompanyFileId, string localFilePath);
        void UpdateLastSynced(Guid onlineCompanyFileId, DateTime lastSynced);
    }
}
