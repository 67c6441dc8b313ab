/*
 * Declares the library browser's checks of the product kind and of which local servers are
 * running.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ILibraryBrowserContext : IUIContext
    {
        bool IsOnlineProduct { get; }
        bool AreCompleteSetOfLocalServersRunning { get; }
        bool AreLocatorAndLibraryServersRunning { get; }
    }
}
