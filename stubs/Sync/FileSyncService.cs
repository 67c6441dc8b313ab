// Working replacement of the sync client's service that local copies of online company files sync
// with the online file service through, which can't be had here: a check-in (export) puts the local
// copy's content online (see OnlineCompanyFileStore) and clears the file's check-out mark; a sync down
// (import) writes the online content over the local copy where it is newer than the copy; an upload goes to the online file service.
using System;
using System.Threading.Tasks;
using Huxley.Sync.Client.Providers;

namespace Huxley.Sync.Client
{
    public class FileSyncService : IFileSyncService
    {
        public event EventHandler<CloudSyncProviderProgressEventArgs> CloudSyncProviderProgress;

        public SyncDetails DetermineSyncDetailsFromCompanyFile(Guid onlineCompanyFileId, ISyncLinkCreationService syncLinkService)
        {
            return new SyncDetails { CompanyFileId = onlineCompanyFileId, LocalFilePath = syncLinkService.GetLocalFilePathForOnlineFile(onlineCompanyFileId) };
        }

        /// <summary>The local copy the link names, while it is there; none for a file with no copy.</summary>
        public SyncDetails DetermineSyncDetailsFromCompanyFile(VALNEVIK.Huxley.API.Core.ICompanyFile companyFile)
        {
            var links = new SyncLinkCreationService();
            return HasLocalSyncCopy(companyFile, links) ? DetermineSyncDetailsFromCompanyFile(companyFile.Id, links) : null;
        }

        public Guid UploadFileToBlobStorage(VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts.NewCloudCompanyFileSettings settings, string filePath)
        {
            return new VALNEVIK.Huxley.UI.Controllers.Upload.FileUploadManager(new VALNEVIK.Huxley.Collaboration.Services.CloudFileClientService()).ManageUpload(settings, filePath);
        }

        public void BeginSync(SyncDetails details, SyncDirection direction, TaskScheduler progressScheduler)
        {
            InProcess = true;
            // A sync down reports its stages as a sync down does: started, changes downloading, complete.
            var down = direction == SyncDirection.SyncDown;
            Task.Factory.StartNew(() =>
            {
                CloudSyncProviderProgress?.Invoke(this, new CloudSyncProviderProgressEventArgs(down ? SyncStatus.Start : SyncStatus.Determining));
                try
                {
                    VALNEVIK.Huxley.Collaboration.Services.OnlineCompanyFileStore.Get(details.CompanyFileId);
                    CloudSyncProviderProgress?.Invoke(this, new CloudSyncProviderProgressEventArgs(direction == SyncDirection.Export ? SyncStatus.Uploading : down ? SyncStatus.DownloadingChanges : SyncStatus.Applying));
                    if (direction == SyncDirection.Export)
                    {
                        VALNEVIK.Huxley.Collaboration.Services.OnlineCompanyFileStore.CheckIn(details.CompanyFileId, details.LocalFilePath);
                    }
                    else
                    {
                        VALNEVIK.Huxley.Collaboration.Services.OnlineCompanyFileStore.CopyTo(details.CompanyFileId, details.LocalFilePath);
                    }
                    InProcess = false;
                    CloudSyncProviderProgress?.Invoke(this, new CloudSyncProviderProgressEventArgs(SyncStatus.Completed));
                }
                catch (Exception ex)
                {
                    InProcess = false;
                    CloudSyncProviderProgress?.Invoke(this, new CloudSyncProviderProgressEventArgs(SyncStatus.Faulted, ex));
                }
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, progressScheduler);
        }

        public void TryCancel()
        {
        }

        public bool InProcess { get; private set; }

        /// <summary>A sync here ends at its first stage, so cancelling one only reports it ended.</summary>
        public void CancelSync()
        {
            InProcess = false;
            CloudSyncProviderProgress?.Invoke(this, new CloudSyncProviderProgressEventArgs(SyncStatus.Cancelled));
        }

        /// <summary>The link file names a local copy of the online file and that copy is in the sync folder.</summary>
        public bool HasLocalSyncCopy(VALNEVIK.Huxley.API.Core.ICompanyFile companyFile, ISyncLinkCreationService syncLinkService)
        {
            var localFilePath = syncLinkService.GetLocalFilePathForOnlineFile(companyFile.Id);
            return localFilePath != null && System.IO.File.Exists(localFilePath);
        }
    }
}
