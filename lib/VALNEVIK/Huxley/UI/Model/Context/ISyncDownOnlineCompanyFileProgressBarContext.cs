using Huxley.Sync.Client;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of bringing the open online company file's changes down to its local copy.</summary>
    public interface ISyncDownOnlineCompanyFileProgressBarContext : IUIContext
    {
        IFileSyncService GetFileSyncService();
        void CheckOutCompanyFile();
        void UpdateLinkFile();
        SyncDetails GetSyncDetails();
        void RemoveSyncLinkEntry();
        void UpdateLastSynced();
    }
}
