using System;

namespace VALNEVIK.Huxley.API.Entities.Notification
{
    /// <summary>A file sent with an e-mail or notification, and where its content is found.</summary>
    public interface IAttachmentContent
    {
        string ContentLocation { get; set; }
        AttachmentContentType Type { get; set; }
        int Id { get; set; }
        Guid Uid { get; set; }
    }
}
