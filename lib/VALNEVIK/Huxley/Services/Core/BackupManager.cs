/*
 * Writes a zip archive with one entry, a copy of the company file, and reports progress while
 * copying. Backup saves the database first, then streams the file into the entry chunk by chunk.
 * After each read it checks whether CancelBackup has marked its request id. A marked request stops
 * the copy, and its archive is deleted once the streams are closed. The set of cancelled ids is
 * shared by these calls and read and written only under a lock, because a cancel can arrive while
 * a copy is running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.Services.Core
{
    /// <summary>
    /// Backs up the company file as a zip archive holding the file under the backup's name; a
    /// cancelled backup leaves no archive behind.
    /// </summary>
    public class BackupManager : IBackupManager
    {
        /// <summary>
        /// Number of bytes read per step. Progress is raised and cancellation is checked once per
        /// chunk.
        /// </summary>
        private const int ChunkSize = 81920;
        private readonly CompanyFileDatabase _database;
        private readonly HashSet<Guid> _cancelled = new HashSet<Guid>();

        public BackupManager(CompanyFileDatabase database)
        {
            _database = database;
        }

        public event PercentCompleteEventHandler PercentComplete;

        /// <summary>
        /// ZipFile.Open in Create mode fails when the target file already exists, so call this
        /// before Backup whenever a file may already be at that path.
        /// </summary>
        public void RemoveExistingBackupFileIfExists(string backupFilePath)
        {
            if (File.Exists(backupFilePath))
            {
                File.Delete(backupFilePath);
            }
        }

        public void Backup(string backupFilePath, string backupName, Guid requestId)
        {
            _database.Save();
            var entryName = backupName + Data.NewCompanyFileSettings.FileExtension;
            using (var source = File.OpenRead(_database.FilePath))
            using (var archive = ZipFile.Open(backupFilePath, ZipArchiveMode.Create))
            using (var target = archive.CreateEntry(entryName).Open())
            {
                var buffer = new byte[ChunkSize];
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (IsCancelled(requestId))
                    {
                        break;
                    }
                    target.Write(buffer, 0, read);
                    // The percentage is the position reached over the file length. For a
                    // 163840-byte file, the first chunk gives 81920 * 100 / 163840 = 50. Max keeps
                    // the divisor at least 1.
                    PercentComplete?.Invoke(this, new PercentCompleteEventArgs((int)(source.Position * 100 / Math.Max(source.Length, 1))));
                }
            }
            // This check runs after the using blocks have closed the archive, so the file can be
            // deleted.
            if (IsCancelled(requestId))
            {
                File.Delete(backupFilePath);
            }
        }

        public void CancelBackup(Guid requestId)
        {
            lock (_cancelled)
            {
                _cancelled.Add(requestId);
            }
        }

        private bool IsCancelled(Guid requestId)
        {
            lock (_cancelled)
            {
                return _cancelled.Contains(requestId);
            }
        }
    }
}
