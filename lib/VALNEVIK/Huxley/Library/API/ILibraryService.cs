/*
 * Declares the calls made to a library server: checks for files, folders and cached company files,
 * listing its content, upgrading a company file with a user's credentials, and moving imported or
 * migrated files into folders.
 */
namespace VALNEVIK.Huxley.Library.API
{
    /// <summary>A library server that holds company files for the computers of a network.</summary>
    public interface ILibraryService
    {
        bool FileExists(string fileName);
        System.Collections.Generic.IEnumerable<System.Version> GetInstalledServersVersions();
        void UpgradeCompanyFile(string fileName, string userName, string password);
        bool DirectoryExists(string path);
        /// <summary>
        /// Returns the listing as one string, holding only folders when foldersOnly is true.
        /// </summary>
        string GetLibraryContent(bool foldersOnly);
        string GetServerRootpath();
        void MoveImportedCompanyFile(string sourceFileName, string folderName);
        void MoveMigratedCompanyFile(string fileName, string folderName);
        bool CompanyFileExistsInCache(string path);
        string GetCompanyFileUsersLoggedOn(string filePath);
        string GetCompanyFileVersionMetaData(string filePath);
        bool GetFileReadOnlyAttribute(string filePath);
    }
}
