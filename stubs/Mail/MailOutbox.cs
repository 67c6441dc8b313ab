// Stand-in for the computer's outgoing mail: no mail server can be had here, so each message is
// written as an .eml file into an outbox folder beside the open company file, where any mail
// program can open or send it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class MailOutbox
    {
        /// <summary>The sender the outbox writes into each message; a mail program sending it puts its own account there.</summary>
        public const string SenderAddress = "outbox@localhost";

        /// <summary>The outbox of the open company file; none while no company file is open.</summary>
        public static string Folder { get; private set; }

        /// <summary>Told of each message a sender has put in the outbox: recipients, subject, kind of document and its number.</summary>
        public static Action<string, string, VALNEVIK.Huxley.API.Entities.Notification.EmailResourceType, string> Sent { get; set; }

        public static void OpenBeside(string companyFilePath)
        {
            Folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(companyFilePath)), Path.GetFileNameWithoutExtension(companyFilePath) + " Outbox");
        }

        public static void Write(string to, string subject, string body, IEnumerable<string> attachmentPaths)
        {
            Directory.CreateDirectory(Folder);
            using (var message = new MailMessage { From = new MailAddress(SenderAddress), Subject = subject ?? string.Empty, Body = body ?? string.Empty })
            using (var client = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = Folder })
            {
                foreach (var address in to.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0))
                {
                    message.To.Add(address);
                }
                foreach (var path in attachmentPaths)
                {
                    message.Attachments.Add(new Attachment(path));
                }
                client.Send(message);
            }
        }
    }
}
