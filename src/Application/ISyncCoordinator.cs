/*
 * Contract for syncing a company file: automatic or explicit start from SyncDetails, cancellation,
 * progress events from the cloud sync provider, and read-only state such as the online id held in
 * the link file.
 */
using System;
using Huxley.Sync.Client;
using VALNEVIK.Huxley.UI.Model.Contracts;

namespace VALNEVIK.Huxley.UI.Controllers.Application
{
    public interface ISyncCoordinator
    {
        bool IsAutoSync { get; }
        SyncDetails SyncDetails { get; }
        bool IsNotSyncableLocalFile { get; }
        Guid OnlineCompanyFileIdStoredInLinkFile { get; }
        bool IsAutoSyncAvailable { get; }
        
        event EventHandler<CloudSyncProviderProgressEventArgs> CloudSyncProviderProgress;

        void StartAutoSync();

        void CancelSync();

        void BeginSync(SyncDetails syncDetails);
    }
}
