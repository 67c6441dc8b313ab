// Stand-in for sending e-mail through Microsoft Outlook, which can't be had here: Outlook is
// never found, so the next mail program is used.
using System.Collections.Generic;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.MsOffice.Integration.OutlookEmail
{
    public class OutlookEmailProvider : INativeEmailProvider
    {
        public bool CheckEmailClient()
        {
            return false;
        }

        public bool SendMessage(string to, string subject, string body, EmailResourceType resourceType, string documentNumber, IEnumerable<IAttachmentContent> attachments)
        {
            throw new HuxleyApplicationException(ExceptionCodes.OutlookNotFound);
        }
    }
}
