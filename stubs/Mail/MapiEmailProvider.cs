// Stand-in for sending e-mail through the computer's default mail program (Simple MAPI), which
// can't be had here: messages go to the company file's outbox (MailOutbox) as .eml files.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public class MapiEmailProvider : INativeEmailProvider
    {
        public bool CheckEmailClient()
        {
            return MailOutbox.Folder != null;
        }

        public bool SendMessage(string to, string subject, string body, EmailResourceType resourceType, string documentNumber, IEnumerable<IAttachmentContent> attachments)
        {
            var files = (attachments ?? Enumerable.Empty<IAttachmentContent>()).Select(a => a.ContentLocation).ToList();
            var missing = files.FirstOrDefault(f => !File.Exists(f));
            if (missing != null)
            {
                throw new FileNotFoundException("An attachment cannot be found.", missing);
            }
            MailOutbox.Write(to, subject, body, files);
            MailOutbox.Sent?.Invoke(to, subject, resourceType, documentNumber);
            return true;
        }
    }
}
