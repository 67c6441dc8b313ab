// Stands in for the online file server that local company files are checked in to, which can't be
// reached here: every sync ends faulted at its first stage, so the program's offline path runs.
using System;
using System.Net;
using System.Threading.Tasks;
using Huxley.Sync.Client.Providers;

namespace Huxley.Sync.Client
{
    public class FileSyncService : IFileSyncService
    {
        public event EventHandler<CloudSyncProviderProgressEventArgs> CloudSyncProviderProgress;

        public SyncDetails DetermineSyncDetailsFromCompanyFile(Guid onlineCompanyFileId, ISyncLinkCreationService syncLinkService)
        {
            return new SyncDetails { CompanyFileId = onlineCompanyFileId };
        }

        /// <summary>The server can't be asked, so nothing is known of the file's online copy.</summary>
        public SyncDetails DetermineSyncDetailsFromCompanyFile(VALNEVIK.Huxley.API.Core.ICompanyFile companyFile)
        {
            return null;
        }

        public Guid UploadFileToBlobStorage(VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts.NewCloudCompanyFileSettings settings, string filePath)
        {
            throw new WebException("The online file server can't be reached.");
        }

        public void BeginSync(SyncDetails details, SyncDirection direction, TaskScheduler progressScheduler)
        {
            InProcess = true;
            Task.Factory.StartNew(() =>
            {
                CloudSyncProviderProgress?.Invoke(this, new CloudSyncProviderProgressEventArgs(SyncStatus.Determining));
                InProcess = false;
                CloudSyncProviderProgress?.Invoke(this, new CloudSyncProviderProgressEventArgs(SyncStatus.Faulted, new WebException("The online file server can't be reached.")));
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
