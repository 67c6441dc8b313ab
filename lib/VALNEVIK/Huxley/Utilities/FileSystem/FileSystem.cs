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

        public string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public string GetFullPath(string path) => Path.GetFullPath(path);

        public string GetPathRoot(string path) => Path.GetPathRoot(path);

        public System.IO.DriveType DriveType(string pathRoot) => new DriveInfo(pathRoot).DriveType;

        public bool HasExtension(string path) => Path.HasExtension(path);

        public string GetExtension(string path) => Path.GetExtension(path);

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
