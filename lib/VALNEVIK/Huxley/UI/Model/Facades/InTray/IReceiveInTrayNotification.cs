/*
 * Contract for a class that receives in-tray notifications: a type plus its details.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    public interface IReceiveInTrayNotification
    {
        void ReceiveInTrayNotification(InTrayNotificationType type, InTrayNotification details);
    }
}
