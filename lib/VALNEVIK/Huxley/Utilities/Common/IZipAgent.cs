/*
 * Declares the checks on a backup zip file, both its password and its contents, and the unpacking
 * of it.
 */
namespace VALNEVIK.Huxley.Utilities.Common
{
    public interface IZipAgent
    {
        bool RequiresPassword(string zipFilePath);
        bool IsZippedFileOfValidType(string zipFilePath);
        string HasMyoExtension(string fileName, string folderPath);
        void Unzip(string zipFilePath, string destinationFolder, string password);
    }
}
