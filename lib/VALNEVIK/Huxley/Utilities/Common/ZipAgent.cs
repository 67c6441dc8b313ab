/*
 * Works on backup archives through System.IO.Compression. An archive counts as valid when any
 * entry has a company file extension. Unpacking refuses archives whose first entry is flagged as
 * encrypted.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace VALNEVIK.Huxley.Utilities.Common
{
    /// <summary>
    /// Reads backup archives: zip files holding a company file (this program's own, or an older
    /// format one). Encrypted archives are recognised by the encryption flag of their first entry
    /// but can't be unpacked here.
    /// </summary>
    public class ZipAgent : IZipAgent
    {
        /// <summary>
        /// Entry extensions are upper-cased before the lookup, so ".myox" matches.
        /// </summary>
        private static readonly string[] CompanyFileExtensions = { ".MYOX", ".MYO", ".DAT", ".PRM" };

        public bool RequiresPassword(string zipFilePath)
        {
            using (var reader = new BinaryReader(File.OpenRead(zipFilePath)))
            {
                // 0x04034b50 is the zip local header signature. The next word's upper half holds
                // the entry's flags, whose lowest bit marks encryption. A file shorter than eight
                // bytes throws.
                return reader.ReadUInt32() == 0x04034b50 && (reader.ReadUInt32() >> 16 & 1) == 1;
            }
        }

        public bool IsZippedFileOfValidType(string zipFilePath)
        {
            return CompanyFileEntry(zipFilePath) != null;
        }

        public string HasMyoExtension(string fileName, string folderPath)
        {
            // Returns the folder joined with the entry's path inside the archive, or null when no
            // entry qualifies.
            var entry = CompanyFileEntry(Path.Combine(folderPath, fileName));
            return entry == null ? null : Path.Combine(folderPath, entry);
        }

        public void Unzip(string zipFilePath, string destinationFolder, string password)
        {
            if (RequiresPassword(zipFilePath))
            {
                throw new InvalidDataException("Password-protected backups can't be unpacked.");
            }
            // ExtractToDirectory throws if a file it would write already exists.
            ZipFile.ExtractToDirectory(zipFilePath, destinationFolder);
        }

        private static string CompanyFileEntry(string zipFilePath)
        {
            try
            {
                using (var archive = ZipFile.OpenRead(zipFilePath))
                {
                    return archive.Entries.Select(e => e.FullName).FirstOrDefault(n => CompanyFileExtensions.Contains(Path.GetExtension(n).ToUpperInvariant()));
                }
            }
            catch (InvalidDataException)
            {
                // Only bad archive data gives null; a missing file still throws.
                return null;
            }
        }
    }
}
