/*
 * Contract for the restore screen's session. It exposes the restore manager, the cloud file and
 * library services, the online state and a settable server and port. It also offers a per-user
 * data path lookup and a reserved-word check on a database name.
 */
using VALNEVIK.Huxley.API.BusinessProcesses;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Library.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the restore screen.</summary>
    public interface IRestoreContext : IUIContext
    {
        IRestoreManager RestoreManager { get; }
        ICloudFileClientService CloudFileClientService { get; }
        bool IsOnline { get; }
        string Server { get; set; }
        int PortNo { get; set; }
        ILibraryService LibraryService { get; }
        string GetCurrentUserApplicationDataPath(bool create);
        bool IsDatabaseNameReservedWord(string fileName);
    }
}
