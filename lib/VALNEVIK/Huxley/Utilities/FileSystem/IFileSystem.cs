/*
 * Declares the file and path operations the program uses instead of calling System.IO directly;
 * FileSystem passes each one to the library, and any other implementation must give the same
 * results.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    /// <summary>The file system, so tests can pass their own.</summary>
    public interface IFileSystem
    {
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        /// <summary>
        /// In FileSystem this is true for files only, never for directories.
        /// </summary>
        bool Exist(string path);
        bool IsPathRooted(string path);
        string ReadAllText(string path);
        IEnumerable<string> EnumerateFiles(string path, string searchPattern);
        IEnumerable<string> EnumerateDirectories(string path);
        IFileInfo GetFileInfo(string path);
        IDirectoryInfo GetDirectoryInfo(string path);
        void CopyFile(string sourceFileName, string destFileName, bool overwrite);
        void DeleteFile(string path);
        /// <summary>
        /// Reports whether the file is gone afterwards instead of throwing on I/O or access errors.
        /// </summary>
        bool TryDeleteFile(string path);
        System.IO.Stream OpenFile(string path, System.IO.FileMode mode, System.IO.FileAccess access);
        void MarkReadonly(string path);
        /// <summary>
        /// In FileSystem a missing file is ignored here, while MarkReadonly throws for one.
        /// </summary>
        void MarkNotReadonly(string path);
        string Combine(string path1, string path2);
        string GetFullPath(string path);
        string GetPathRoot(string path);
        System.IO.DriveType DriveType(string pathRoot);
        bool HasExtension(string path);
        string GetExtension(string path);
        System.IO.FileAttributes GetAttributes(string path);
        string GetDirectoryName(string path);
        string GetFileNameWithoutExtension(string path);
    }
}
