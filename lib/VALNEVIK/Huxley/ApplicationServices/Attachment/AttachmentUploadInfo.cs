/*
 * Plain property bag for an uploaded attachment: its document id, original file name, size and
 * thumbnail URI.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Attachment
{
    public class AttachmentUploadInfo : IAttachmentUploadInfo
    {
        public string DocumentId { get; set; }
        public string OriginalFileName { get; set; }
        /// <summary>
        /// A long, so files larger than int.MaxValue bytes fit.
        /// </summary>
        public long OriginalFileSize { get; set; }
        public string ThumbnailUri { get; set; }
    }
}
