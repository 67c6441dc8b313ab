/*
 * Sends notification details, together with a name-to-value map of email properties, to a queue
 * and returns a bool.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IValnevikNotificationProvider
    {
        bool SendNotificationToQueue(IEnumerable<NotificationDetail> notificationDetails,
            IDictionary<string, object> emailProperties);
    }
}
