/*
 * Restores company files from backups. It reads a backup's information, gives a temporary restore
 * folder and restores. Progress is reported as a percentage, and completion through an event that
 * carries a string.
 */
using System;
using VALNEVIK.Huxley.Utilities.General;
using VALNEVIK.Huxley.VersionIndependent.Utilities;

namespace VALNEVIK.Huxley.API.BusinessProcesses
{
    /// <summary>Restores company files from backup archives.</summary>
    public interface IRestoreManager
    {
        event PercentCompleteEventHandler PercentComplete;
        event EventHandler<EventArgs<string>> RestoreCompleted;
        BackupInfo CheckBackupInfo(string backupFilePath);
        string GetTemporaryRestoreFolderPath(RestoreInfo restoreInfo);
        void Restore(RestoreInfo restoreInfo, string sourceBackupPath, string sourceMedia);
    }
}
