/*
 * Shows a fixed error message box when an email, or an email-or-SMS, send fails with a
 * live-services exception.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class EmailExceptionHandler : IEmailExceptionHandler
    {
        private readonly IMessageBoxAlert _messageBoxAlert;

        /// <summary>
        /// The public constructor supplies a real message box. The internal one lets code in the
        /// assembly pass its own alert, which is stored without a null check.
        /// </summary>
        public EmailExceptionHandler()
            : this(new MessageBoxAlert())
        {
        }

        internal EmailExceptionHandler(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
        }

        public void Handle(HuxleyLiveServicesException exception, bool includingSmsMessage = false)
        {
            // Caption and message are chosen together by includingSmsMessage, so both switch to
            // the SMS wording at once.
            var caption = includingSmsMessage ? Languages.EmailOrSmsFail_Caption : Languages.EmailFail_Caption;
            var message = includingSmsMessage
                ? Languages.EmailOrSmsFail_Message
                : Languages.EmailFail_Message;

            _messageBoxAlert.Show(caption: caption,
                message: message,
                buttons: MessageBoxAlertButtons.OK,
                type: MessageBoxAlertType.Error);
        }
    }
}
