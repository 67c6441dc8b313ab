namespace Huxley.Sync.Client.Providers
{
    /// <summary>The stages a sync between a local and an online company file goes through, and how it ends.</summary>
    public enum SyncStatus
    {
        Start,
        Determining,
        Uploading,
        UploadingChanges = Uploading,
        DownloadingChanges,
        Preparing,
        Applying,
        CleaningUp,
        Completed,
        Complete = Completed,
        Faulted,
        Failed = Faulted,
        Cancelled,
        NoContent,
        Error = Faulted,
        Success = Completed,
        SyncCancelled = Cancelled,
        SyncSuccessful = Completed
    }
}
