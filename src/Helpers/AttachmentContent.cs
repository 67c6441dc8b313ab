/*
 * Plain data holder for one attachment: where its content lives, its content type, and its numeric
 * and GUID identifiers.
 */
using VALNEVIK.Huxley.API.Entities.Notification;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class AttachmentContent : IAttachmentContent
    {
        public string ContentLocation { get; set; }
        public AttachmentContentType Type { get; set; }
        public int Id { get; set; }
        public Guid Uid { get; set; }
    }
}
