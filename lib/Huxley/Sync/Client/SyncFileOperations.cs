using System;
using System.IO;
using VALNEVIK.Huxley.Utilities.FileSystem;

namespace Huxley.Sync.Client
{
    /// <summary>
    /// The sync folder is "Huxley\Sync" in the user's local application data. A file is named by
    /// its file name in that folder; its snapshot (the copy taken at checkout) sits beside it with
    /// ".snapshot" added, and a discarded file is moved to the folder's "Recovered" folder.
    /// </summary>
    public class SyncFileOperations : ISyncFileOperations
    {
        private const string SnapshotExtension = ".snapshot";

        public SyncFileOperations(IFileSystem fileSystem = null)
        {
            FileSystem = fileSystem ?? new VALNEVIK.Huxley.Utilities.FileSystem.FileSystem();
        }

        public IFileSystem FileSystem { get; }

        public string SyncFolderAbsolutePath
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Huxley", "Sync");
                FileSystem.CreateDirectory(folder);
                return folder;
            }
        }

        private string InSyncFolder(string fileName) => Path.Combine(SyncFolderAbsolutePath, Path.GetFileName(fileName));

        public string EnsureSyncFolderPath(string fileName) => InSyncFolder(fileName);

        public bool IsAssumedToBeSyncFile(string filePath)
        {
            return !string.IsNullOrEmpty(filePath)
                && string.Equals(Path.GetDirectoryName(Path.GetFullPath(filePath)), SyncFolderAbsolutePath, StringComparison.OrdinalIgnoreCase);
        }

        public bool SyncFileExists(string fileName) => FileSystem.Exist(InSyncFolder(fileName));

        public void RemoveSyncFile(string fileName)
        {
            var path = InSyncFolder(fileName);
            FileSystem.MarkNotReadonly(path);
            FileSystem.DeleteFile(path);
        }

        public void TryRemoveSyncFile(string fileName)
        {
            var path = InSyncFolder(fileName);
            FileSystem.MarkNotReadonly(path);
            FileSystem.TryDeleteFile(path);
        }

        /// <summary>Moves the working copy into the Recovered folder, under a name that keeps earlier ones.</summary>
        public void DiscardSyncFile(string fileName)
        {
            var recovered = Path.Combine(SyncFolderAbsolutePath, "Recovered");
            FileSystem.CreateDirectory(recovered);
            var target = Path.Combine(recovered, Path.GetFileNameWithoutExtension(fileName) + DateTime.Now.ToString(" yyyyMMddHHmmss") + Path.GetExtension(fileName));
            FileSystem.CopyFile(InSyncFolder(fileName), target, true);
            RemoveSyncFile(fileName);
        }

        /// <summary>Answers the snapshot's path.</summary>
        public string SnapshotSyncCompanyFile(string filePath)
        {
            var snapshot = filePath + SnapshotExtension;
            FileSystem.MarkNotReadonly(snapshot);
            FileSystem.CopyFile(filePath, snapshot, true);
            return snapshot;
        }

        public void RestoreSyncCompanyFileFromSnapshot(string filePath)
        {
            FileSystem.MarkNotReadonly(filePath);
            FileSystem.CopyFile(filePath + SnapshotExtension, filePath, true);
            FileSystem.MarkNotReadonly(filePath);
        }

        public void RemoveSyncCompanyFileSnapshot(string filePath)
        {
            FileSystem.MarkNotReadonly(filePath + SnapshotExtension);
            FileSystem.TryDeleteFile(filePath + SnapshotExtension);
        }
    }
}
