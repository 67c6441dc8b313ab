using System;
using System.Threading.Tasks;
using Huxley.Sync.Client.Providers;

namespace Huxley.Sync.Client
{
    /// <summary>Syncs a local company file with its online one, reporting each stage.</summary>
    public interface IFileSyncService
    {
        event EventHandler<CloudSyncProviderProgressEventArgs> CloudSyncProviderProgress;
        SyncDetails DetermineSyncDetailsFromCompanyFile(Guid onlineCompanyFileId, ISyncLinkCreationService syncLinkService);
        SyncDetails DetermineSyncDetailsFromCompanyFile(VALNEVIK.Huxley.API.Core.ICompanyFile companyFile);
        /// <summary>Uploads a local company file to make an online one from it; answers the online file's id.</summary>
        Guid UploadFileToBlobStorage(VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts.NewCloudCompanyFileSettings settings, string filePath);
        void BeginSync(SyncDetails details, SyncDirection direction, TaskScheduler progressScheduler);
        void TryCancel();
        bool InProcess { get; }
        void CancelSync();
        /// <summary>Whether the online company file has a local copy linked to it in the sync folder.</summary>
        bool HasLocalSyncCopy(VALNEVIK.Huxley.API.Core.ICompanyFile companyFile, ISyncLinkCreationService syncLinkService);
    }
}
