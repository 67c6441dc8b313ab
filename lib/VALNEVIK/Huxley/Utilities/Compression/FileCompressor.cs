using System.IO;
using System.IO.Compression;
using System.Linq;

namespace VALNEVIK.Huxley.Utilities.Compression
{
    public class FileCompressor : IFileCompressor
    {
        /// <summary>Zips the file into a new temporary file and answers its path; the caller deletes it.</summary>
        public string Compress(string filePath)
        {
            var zipPath = Path.GetTempFileName();
            File.Delete(zipPath);
            return Zip(filePath, zipPath);
        }

        /// <summary>Zips the file into the folder as a zip of the file's name and answers its path.</summary>
        public string Compress(string filePath, string zipFolderPath)
        {
            return Zip(filePath, Path.Combine(zipFolderPath, Path.GetFileName(filePath) + ".zip"));
        }

        private static string Zip(string filePath, string zipPath)
        {
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
            }
            return zipPath;
        }

        /// <summary>Unzips the one file in the zip (a company file) beside it, named as the zip with a company file's extension, over any file of that name, and answers its path.</summary>
        public string Unzip(string zipFilePath)
        {
            using (var zip = ZipFile.OpenRead(zipFilePath))
            {
                var entry = zip.Entries.Single();
                var path = zipFilePath + VALNEVIK.Huxley.Data.NewCompanyFileSettings.FileExtension;
                entry.ExtractToFile(path, true);
                return path;
            }
        }
    }
}
