// Stand-in for the online notification queue (e-mail and text messages sent for online company
// files, and the upload credentials for their attachments). It cannot be reached here, so every
// request fails as an unreachable online service does.
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Notification
{
    public class NotificationContainerService : INotificationContainerService
    {
        public NotificationContainerService(CompanyFileDatabase database)
        {
        }

        public INotificationContainerResult SendNotification(INotificationContainer container)
        {
            throw new HuxleyLiveServicesException(ExceptionCodes.NotificationServiceUnavailable);
        }

        public IFileUploadCredential GetFileUploadCredential()
        {
            throw new HuxleyLiveServicesException(ExceptionCodes.NotificationServiceUnavailable);
        }
    }
}
