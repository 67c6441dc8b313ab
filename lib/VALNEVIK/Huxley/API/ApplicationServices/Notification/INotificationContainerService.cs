using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>The online notification queue: sends e-mail and text message batches and lends upload credentials for their files.</summary>
    public interface INotificationContainerService : IServiceBase
    {
        INotificationContainerResult SendNotification(INotificationContainer container);
        IFileUploadCredential GetFileUploadCredential();
    }
}
