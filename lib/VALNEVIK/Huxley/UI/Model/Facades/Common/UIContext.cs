using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;

namespace VALNEVIK.Huxley.UI.Model.Facades.Common
{
    /// <summary>What the whole program shares, whichever company file is open.</summary>
    public static class UIContext
    {
        public static EventPublisher EventPublisher { get; } = new EventPublisher();

        /// <summary>Raised when documents of the in tray are added, removed or unlinked, for the open screens that show them.</summary>
        public static event System.Action<VALNEVIK.Huxley.API.Enums.InTrayNotificationType, InTray.InTrayNotification> InTrayNotificationFired;

        public static void FireInTrayNotification(VALNEVIK.Huxley.API.Enums.InTrayNotificationType type, InTray.InTrayNotification notification)
        {
            InTrayNotificationFired?.Invoke(type, notification);
        }

        /// <summary>Raised when the attached-document flags of a list have been brought up to date.</summary>
        public static event System.EventHandler AttachmentNotification;

        public static void FireAttachmentNotification() => AttachmentNotification?.Invoke(null, System.EventArgs.Empty);
    }
}
