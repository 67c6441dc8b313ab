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
        void BeginSync(SyncDetails details, SyncDirection direction, TaskScheduler progressScheduler);
        void TryCancel();
    }
}
