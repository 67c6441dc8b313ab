namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>An attachment of an online e-mail and what document it is.</summary>
    public interface IEmailContent
    {
        IEmailAttachment Attachment { get; set; }
        IResourceDescription Description { get; set; }
    }
}
