namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>A file uploaded to the online file store, as an e-mail refers to it.</summary>
    public interface IS3Attachment
    {
        string Filename { get; set; }
        string UploadPassword { get; set; }
        string KeyName { get; set; }
        string MimeType { get; set; }
    }
}
