using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>A mail program on this computer that sends e-mail for the program.</summary>
    public interface INativeEmailProvider
    {
        /// <summary>Whether this mail program is there to send with.</summary>
        bool CheckEmailClient();

        bool SendMessage(string to, string subject, string body, EmailResourceType resourceType, string documentNumber, IEnumerable<IAttachmentContent> attachments);
    }
}
