/*
 * Builds the program's standard folders from the user's special folders and the temp path. Each
 * method that takes create can make the folder first; Directory.CreateDirectory does nothing if
 * the folder already exists.
 */
using System;
using System.IO;

namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    /// <summary>The folders the program keeps its files in.</summary>
    public static class PathUtils
    {
        public static string GetDefaultBackupPath()
        {
            // Only builds the path; the Backup folder is not created here.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Huxley", "Backup");
        }

        /// <summary>The program's folder in the user's application data.</summary>
        public static string GetUserAppDataProductBaseFolder(bool create)
        {
            return Folder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), create);
        }

        public static string GetUserDocumentsBaseFolder(bool create)
        {
            return Folder(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), create);
        }

        public static string GetAllUsersDocumentsBaseFolder(bool create)
        {
            return Folder(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), create);
        }

        /// <summary>
        /// Shared by the three base-folder methods: creating is optional, and the path comes back
        /// unchanged either way.
        /// </summary>
        private static string Folder(string path, bool create)
        {
            if (create)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetUserTempPath(bool create)
        {
            // Adds a Huxley subfolder under the user's temp folder.
            var path = Path.Combine(Path.GetTempPath(), "Huxley");
            if (create)
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
