namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>An attachment's content: bytes sent with the e-mail, or a file uploaded to the online file store.</summary>
    public interface IEmailAttachment
    {
        byte[] Content { get; set; }
        IS3Attachment S3AttachmentReference { get; set; }
    }
}
