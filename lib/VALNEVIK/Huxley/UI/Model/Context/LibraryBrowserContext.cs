using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The library browser's context. The program runs no library or locator servers of its own:
    /// the library on this computer is its library folder, and no edition here is the online one.
    /// </summary>
    public class LibraryBrowserContext : UIContext, ILibraryBrowserContext
    {
        public LibraryBrowserContext(IUIContext session) : base(session)
        {
        }

        public bool IsOnlineProduct => false;

        public bool AreCompleteSetOfLocalServersRunning => false;

        public bool AreLocatorAndLibraryServersRunning => false;
    }
}
