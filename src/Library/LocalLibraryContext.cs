/*
 * Carries a library browser's screen mode plus an optional folder path and cache-refresh flag, all
 * set once through the constructor and read-only to callers afterwards.
 */
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Library
{
    public class LocalLibraryContext : ILibraryContext
    {
        public LocalLibraryContext(LibraryBrowserActionParameter screenMode, string folderPath = null, bool refreshCache = false)
        {
            ScreenMode = screenMode;
            FolderPath = folderPath;
            RefreshCache = refreshCache;
        }

        public LibraryBrowserActionParameter ScreenMode { get; private set; }


        public string FolderPath { get; private set; }
        public bool RefreshCache { get; private set; }
    }
}
