/*
 * Restores one company file by copying it out of a backup: the first entry of a zip archive, or
 * the first file of a folder. Progress is reported only at 0 and 100 percent.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using VALNEVIK.Huxley.Utilities.FileSystem;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.API.BusinessProcesses
{
    /// <summary>
    /// Restores the company file held in a backup archive (or an unpacked backup folder) to the
    /// target path; an existing file there is not overwritten. Restoring to the cloud needs the
    /// online service, which can't be reached.
    /// </summary>
    public class RestoreManager : IRestoreManager
    {
        public event PercentCompleteEventHandler PercentComplete;
        public event EventHandler<EventArgs<string>> RestoreCompleted;

        public BackupInfo CheckBackupInfo(string backupFilePath)
        {
            using (var archive = ZipFile.OpenRead(backupFilePath))
            {
                // Only the first entry is read, so an empty archive makes First throw
                // InvalidOperationException. The date drops the entry's UTC offset, and Size is
                // the uncompressed length.
                var entry = archive.Entries.First();
                return new BackupInfo { FileName = entry.Name, BackupDate = entry.LastWriteTime.DateTime, Size = entry.Length };
            }
        }

        public string GetTemporaryRestoreFolderPath(RestoreInfo restoreInfo)
        {
            return Path.Combine(PathUtils.GetUserTempPath(true), "Restore");
        }

        public void Restore(RestoreInfo restoreInfo, string sourceBackupPath, string sourceMedia)
        {
            if (restoreInfo.IsOnline)
            {
                throw new InvalidOperationException("The online company file service can't be reached.");
            }
            // Both refusals come before any folder is made or progress is reported, so a refused
            // restore changes nothing on disk.
            if (File.Exists(restoreInfo.TargetFilePath))
            {
                throw new IOException("A company file already exists at " + restoreInfo.TargetFilePath + ".");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(restoreInfo.TargetFilePath));
            PercentComplete?.Invoke(this, new PercentCompleteEventArgs(0));
            if (Directory.Exists(sourceBackupPath))
            {
                // A folder source counts as an unpacked backup, and only the first file listed is
                // copied. An empty folder makes First throw.
                File.Copy(Directory.GetFiles(sourceBackupPath).First(), restoreInfo.TargetFilePath);
            }
            else
            {
                using (var archive = ZipFile.OpenRead(sourceBackupPath))
                {
                    archive.Entries.First().ExtractToFile(restoreInfo.TargetFilePath);
                }
            }
            // This is raised only after the copy succeeds, so after a failure the last progress
            // reported is 0.
            PercentComplete?.Invoke(this, new PercentCompleteEventArgs(100));
        }
    }
}
