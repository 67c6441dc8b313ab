/*
 * Locates the local library folder under the user's documents and tests whether a path lies inside
 * it.
 */
using System;
using System.IO;

namespace VALNEVIK.Huxley.UI.Framework.Utilities
{
    /// <summary>The local library is the folder "Huxley Library" in the user's documents.</summary>
    public class MyLocalLibraryPathHelper : IMyLocalLibraryPathHelper
    {
        public string GetLocalLibraryRoot()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Huxley Library");
        }

        public bool IsFileInLibrary(string fileName)
        {
            // Relative paths and empty input are rejected rather than resolved against the working
            // directory.
            if (string.IsNullOrEmpty(fileName) || !Path.IsPathRooted(fileName))
            {
                return false;
            }
            // GetFullPath resolves ".." segments, and the appended separator makes the prefix test
            // match whole folders. A sibling folder whose name merely starts with the library's
            // name does not match, and neither does the root itself.
            var root = Path.GetFullPath(GetLocalLibraryRoot()).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fileName).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
