/*
 * Implements IFileSystem by passing each call straight to File, Directory, Path and DriveInfo from
 * System.IO, so their exceptions reach the caller unchanged. The one exception is TryDeleteFile,
 * which swallows I/O and access errors and then checks the disk to report the outcome. File and
 * directory details come back through one private wrapper class that serves both info interfaces.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VALNEVIK.Huxley.Utilities.FileSystem
{
    public class FileSystem : IFileSystem
    {
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// True only for an existing file; a directory at the path gives false.
        /// </summary>
        public bool Exist(string path)
        {
            return File.Exists(path);
        }

        public bool IsPathRooted(string path)
        {
            return Path.IsPathRooted(path);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Only the folder's own files match, not those in subfolders, because the default search
        /// option is top-directory only.
        /// </summary>
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern)
        {
            return Directory.EnumerateFiles(path, searchPattern);
        }

        public IEnumerable<string> EnumerateDirectories(string path)
        {
            return Directory.EnumerateDirectories(path);
        }

        public IFileInfo GetFileInfo(string path)
        {
            return new FileEntryInfo(new FileInfo(path));
        }

        public IDirectoryInfo GetDirectoryInfo(string path)
        {
            return new FileEntryInfo(new DirectoryInfo(path));
        }

        public void CopyFile(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>Deletes the file if it can; false when it is still there.</summary>
        public bool TryDeleteFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            // Checks the disk rather than the delete call. File.Delete does not throw for a
            // missing file, so a path that never existed gives true, while a locked or protected
            // file gives false.
            return !File.Exists(path);
        }

        public Stream OpenFile(string path, FileMode mode, FileAccess access)
        {
            return File.Open(path, mode, access);
        }

        public void MarkReadonly(string path)
        {
            // ORs in the read-only bit so the other attributes stay as they were; unlike
            // MarkNotReadonly, a missing file throws here from GetAttributes.
            File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.ReadOnly);
        }

        /// <summary>A file that is not there is left alone.</summary>
        public void MarkNotReadonly(string path)
        {
            if (File.Exists(path))
            {
                // Clears only the read-only bit, so ReadOnly plus Archive becomes Archive.
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
            }
        }

        public string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public string GetFullPath(string path) => Path.GetFullPath(path);

        public string GetPathRoot(string path) => Path.GetPathRoot(path);

        public System.IO.DriveType DriveType(string pathRoot) => new DriveInfo(pathRoot).DriveType;

        public bool HasExtension(string path) => Path.HasExtension(path);

        public string GetExtension(string path) => Path.GetExtension(path);

        public FileAttributes GetAttributes(string path) => File.GetAttributes(path);

        public string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        public string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        /// <summary>
        /// Wraps either a FileInfo or a DirectoryInfo. Both give Name and Attributes through
        /// FileSystemInfo, so one class serves both interfaces.
        /// </summary>
        private class FileEntryInfo : IFileInfo, IDirectoryInfo
        {
            private readonly FileSystemInfo _info;

            public FileEntryInfo(FileSystemInfo info)
            {
                _info = info;
            }

            public string Name => _info.Name;

            public FileAttributes Attributes => _info.Attributes;
        }
    }
}
