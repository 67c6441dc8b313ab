using Huxley.Sync.Client;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Checks a local company file in to its online file through the online file server's client.</summary>
    public class CheckInCompanyFileContext : UIContext, ICheckInCompanyFileContext
    {
        private readonly FileSyncService _sync = new FileSyncService();

        public CheckInCompanyFileContext(IUIContext session) : base(session)
        {
        }

        public IFileSyncService GetFileSyncService() => _sync;

        public ISyncLinkCreationService GetSyncLinkCreationService() => new SyncLinkCreationService();
    }
}
