using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of migrating an older company file: its compliance region and presenter decide where a failed migration sends the user.</summary>
    public interface IMigrateMyoFileContext : IUIContext
    {
        bool AreLocatorAndLibraryServersRunning { get; }
        bool AreCompleteSetOfLocalServersRunning { get; }
        bool InNetworkMode { get; }
        string GetAllUsersDocumentsPath(bool create);
    }
}
