/*
 * Declares backup writing with progress events, removal of an existing file at the target path,
 * and cancellation.
 */
using System;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Writes backups of the open company file.</summary>
    public interface IBackupManager
    {
        event PercentCompleteEventHandler PercentComplete;
        void RemoveExistingBackupFileIfExists(string backupFilePath);
        /// <summary>
        /// The requestId given here is the one CancelBackup takes to stop this backup.
        /// </summary>
        void Backup(string backupFilePath, string backupName, Guid requestId);
        void CancelBackup(Guid requestId);
    }
}
