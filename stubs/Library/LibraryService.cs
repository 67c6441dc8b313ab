// Stands in for a network library server (a server that holds company files for the computers of
// a network). No library server can be reached here.
using System.IO;
using VALNEVIK.Huxley.Library.API;

namespace VALNEVIK.Huxley.Stubs
{
    /// <summary>
    /// Every member throws an IOException naming the server and port given to the constructor,
    /// which keeps them only for that message, so no call returns a value.
    /// </summary>
    public class LibraryService : ILibraryService
    {
        private readonly string _server;
        private readonly int _port;

        public LibraryService(string server, int port)
        {
            _server = server;
            _port = port;
        }

        public bool FileExists(string fileName) => throw Unreachable();

        public System.Collections.Generic.IEnumerable<System.Version> GetInstalledServersVersions() => throw Unreachable();

        public bool DirectoryExists(string path) => throw Unreachable();

        public string GetLibraryContent(bool foldersOnly) => throw Unreachable();

        public string GetServerRootpath() => throw Unreachable();

        public void MoveImportedCompanyFile(string sourceFileName, string folderName) => throw Unreachable();

        public void MoveMigratedCompanyFile(string fileName, string folderName) => throw Unreachable();

        public bool CompanyFileExistsInCache(string path) => throw Unreachable();

        public string GetCompanyFileUsersLoggedOn(string filePath) => throw Unreachable();

        public string GetCompanyFileVersionMetaData(string filePath) => throw Unreachable();

        public bool GetFileReadOnlyAttribute(string filePath) => throw Unreachable();

        public void UpgradeCompanyFile(string fileName, string userName, string password) => throw Unreachable();

        private IOException Unreachable() => new IOException($"The library server {_server}:{_port} cannot be reached.");
    }
}
