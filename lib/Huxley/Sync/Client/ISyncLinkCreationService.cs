/*
 * Sets out the link entries that tie an online company file, by its id, to a local file path and a
 * data file guid. Entries are added and removed by online id and path. The other members read or
 * change one link: when it last synced, its check-out state and revision, auto-sync and its
 * interval, and the company file guid found from a local path or from a data file guid.
 */
using System;

namespace Huxley.Sync.Client
{
    /// <summary>Records which online company file a local file was checked out from.</summary>
    public interface ISyncLinkCreationService : VALNEVIK.Huxley.API.Services.Core.IServiceBase
    {
        void AddSyncLinkEntry(Guid onlineCompanyFileId, Guid dataFileGuid, string localFilePath);
        void RemoveSyncLinkEntry(Guid onlineCompanyFileId, string localFilePath);
        void UpdateLastSynced(Guid onlineCompanyFileId, DateTime lastSynced);
        string GetLocalFilePathForOnlineFile(Guid onlineCompanyFileId);
        Guid GetCompanyFileGuidForLocalFile(string localFilePath);
        bool IsSyncEnabled(string localFilePath);
        bool IsCompanyFileCheckedOut(string localFilePath);
        bool GetOnlineCompanyFileCheckOutStatus(Guid onlineCompanyFileId);
        int GetOnlineCompanyFileCheckOutRevision(Guid onlineCompanyFileId);
        void CheckOutOnlineFile(Guid onlineCompanyFileId, int checkOutRevision);
        void CheckInOnlineFile(Guid onlineCompanyFileId);
        void UndoCheckOutOnlineFile(Guid onlineCompanyFileId);
        Guid GetCompanyFileGuidForDataFileGuid(Guid dataFileGuid);
        bool IsAutoSyncEnabled(Guid onlineCompanyFileId);
        int GetIntervalForOnlineFile(Guid onlineCompanyFileId);
        bool HasExistingSyncLinkEntry(string companyFileName);
    }
}
