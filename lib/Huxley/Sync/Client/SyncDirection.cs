namespace Huxley.Sync.Client
{
    /// <summary>Export sends the local file's changes online; import brings the online file's changes down.</summary>
    public enum SyncDirection
    {
        Export,
        Import,
        SyncDown,
        UploadAndDownload
    }
}
