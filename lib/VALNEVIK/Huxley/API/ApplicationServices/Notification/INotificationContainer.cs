using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>A batch of notifications sent to the online notification queue at once.</summary>
    public interface INotificationContainer
    {
        IList<INotificationDetails> NotificationDetails { get; set; }
    }
}
