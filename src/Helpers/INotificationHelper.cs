/*
 * Sends a message either directly from explicit fields or through a form described by
 * MessageWithFormParameters. It also sends batches of notification details with email properties.
 * Every send returns a bool. In the direct send, the SMS flag, the recipient name, the phone
 * number and the formatted amount are optional.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface INotificationHelper
    {
        bool SendMessageWithoutForm(string to, string subject, string body, EmailResourceType resourceType, string documentNumber, IEnumerable<IAttachmentContent> attachments, bool useSms = false, string toName = null, string toPhoneNumber = null, string formattedInvoiceAmount = null);

        bool SendMessageWithForm(MessageWithFormParameters parameters);
		
        bool IsSmartEmail { get; }

        bool SendNotification(IEnumerable<NotificationDetail> notificationDetails,
            IDictionary<string, object> emailProperties);
    }
}
