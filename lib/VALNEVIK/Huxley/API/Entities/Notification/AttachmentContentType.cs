namespace VALNEVIK.Huxley.API.Entities.Notification
{
    /// <summary>How an attachment's content is found: a file, a link, or bytes held in memory.</summary>
    public enum AttachmentContentType
    {
        Pdf,
        PDF = Pdf,
        PdfFile,
        PdfUrl,
        Image,
        StreamDataBytes,
    }
}
