/*
 * Sets out the work on the sync folder at SyncFolderAbsolutePath and the files in it, reached
 * through FileSystem. The members that check, remove or discard a file take a file name. The
 * snapshot members and IsAssumedToBeSyncFile take a file path.
 */
using VALNEVIK.Huxley.Utilities.FileSystem;

namespace Huxley.Sync.Client
{
    /// <summary>The local working copies of online company files, kept in the sync folder.</summary>
    public interface ISyncFileOperations
    {
        string SyncFolderAbsolutePath { get; }
        IFileSystem FileSystem { get; }
        string EnsureSyncFolderPath(string fileName);
        bool IsAssumedToBeSyncFile(string filePath);
        bool SyncFileExists(string fileName);
        void RemoveSyncFile(string fileName);
        void TryRemoveSyncFile(string fileName);
        void DiscardSyncFile(string fileName);
        string SnapshotSyncCompanyFile(string filePath);
        void RestoreSyncCompanyFileFromSnapshot(string filePath);
        void RemoveSyncCompanyFileSnapshot(string filePath);
    }
}
