/*
 * Immutable request parameters for listing a local or network library: screen mode, the server to
 * query, and whether to bypass cached items. MyComputerLibrary and NetworkLibrary build their
 * cache keys from the server address.
 */
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class LocalOrNetworkLibraryContext : ILibraryContext
    {
        public LocalOrNetworkLibraryContext(LibraryBrowserActionParameter screenMode, UILibraryServerAddress libraryServerAddress, bool refreshCache = false)
        {
            ScreenMode = screenMode;
            LibraryServerAddress = libraryServerAddress;
            RefreshCache = refreshCache;
        }

        public bool RefreshCache { get; private set; }

        public LibraryBrowserActionParameter ScreenMode { get; private set; }

        public UILibraryServerAddress LibraryServerAddress { get; private set; }
    }
}
