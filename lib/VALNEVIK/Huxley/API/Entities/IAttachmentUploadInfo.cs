namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What was stored for an uploaded attachment.</summary>
    public interface IAttachmentUploadInfo
    {
        string DocumentId { get; }
        string OriginalFileName { get; }
        long OriginalFileSize { get; }
        string ThumbnailUri { get; }
    }
}
