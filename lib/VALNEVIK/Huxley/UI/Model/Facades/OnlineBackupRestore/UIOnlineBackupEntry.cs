using System;
using VALNEVIK.Huxley.Collaboration.Interfaces.DataContracts;

namespace VALNEVIK.Huxley.UI.Model.Facades.OnlineBackupRestore
{
    /// <summary>An online backup as the restore list shows it: the name without its timestamp, the date and time taken.</summary>
    public class UIOnlineBackupEntry
    {
        public UIOnlineBackupEntry(OnlineBackupEntry entry, string backupName)
        {
            Id = entry.Id;
            OriginalBackupName = entry.Name;
            BlobSize = entry.BlobSize;
            BackupDate = entry.CreatedDate;
            BackupName = backupName;
        }

        public int Id { get; }
        public string BackupName { get; }
        public string OriginalBackupName { get; }
        public long BlobSize { get; }
        public DateTime BackupDate { get; }
        public string BackupTimeAmPm => BackupDate.ToString("h:mm tt");
    }
}
