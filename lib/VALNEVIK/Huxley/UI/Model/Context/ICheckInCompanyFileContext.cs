using Huxley.Sync.Client;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of checking a local company file in to its online file.</summary>
    public interface ICheckInCompanyFileContext : IUIContext
    {
        IFileSyncService GetFileSyncService();
        ISyncLinkCreationService GetSyncLinkCreationService();
    }
}
