/*
 * Turns a batch of NotificationDetail inputs into one INotificationContainer for the notification
 * service. Sender settings come from the company's send-email profile, and the company name is
 * read once from the context at construction. The optional common email properties are attached to
 * every entry. For each input, Build hands message construction to
 * EmailMessageBuilder.CreateOnlineEmailMessage, asks the SMS builder for a text message when
 * requested, and copies identifying fields such as Uid, resource type and template onto the entry.
 */
using System.Collections.Generic;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class NotificationContainerBuilder
    {
        private readonly ICompanySendEmailProfile _companyDefaultEmailProfile;
        private string _companyName;
        private readonly IUIContext _context;
        private readonly ISMSMessageBuilder _smsMessageBuilder;

        /// <summary>
        /// The same dictionary reference is handed to every built entry; it stays null when the
        /// caller passes none.
        /// </summary>
        private IDictionary<string, object> _commonEmailProperties { get; set; }

        public NotificationContainerBuilder(ICompanySendEmailProfile profile, IUIContext context, 
            IDictionary<string, object> commonEmailProperties = null, 
            ISMSMessageBuilder smsContentBuilder = null)
        {
            _commonEmailProperties = commonEmailProperties;
            _companyDefaultEmailProfile = profile;
            _context = context;
            _companyName = context.Company.CompanyName;
            // A default SMSMessageBuilder is used when no SMS builder is injected.
            _smsMessageBuilder = smsContentBuilder ?? new SMSMessageBuilder();
        }

        public INotificationContainer Build(IEnumerable<NotificationDetail> notificationDetails)
        {
            // The profile is checked here rather than in the constructor. A builder can therefore
            // be created without one, but Build throws ArgumentException before it looks at the
            // inputs.
            if (_companyDefaultEmailProfile == null)
            {
                throw new System.ArgumentException("Company email profile is null");
            }

            // A null or empty batch yields a null container, not an empty one.
            if (notificationDetails.IsNullOrEmpty())
            {
                return null;
            }
            
            var container = ARLiveDynamicType<INotificationContainer>.NewInstance();
            container.NotificationDetails = new List<INotificationDetails>();
            foreach (var notificationDetail in notificationDetails)
            {
                var detail = ARLiveDynamicType<INotificationDetails>.NewInstance();
                detail.CompanyName = _companyName;
                detail.EmailProperties = _commonEmailProperties;
                detail.ContentDelivery = _companyDefaultEmailProfile.SendEmailOption;
                // Recipient and subject are trimmed here; the cc and reply addresses come from the
                // profile and are cleaned inside CreateOnlineEmailMessage, which also uploads the
                // attachments.
                var email = EmailMessageBuilder.CreateOnlineEmailMessage(_context, notificationDetail.EmailTo.Trim(),
                    _companyDefaultEmailProfile.CctoEmail,
                    _companyDefaultEmailProfile.ReplyToEmail,
                    _companyDefaultEmailProfile.FromName, notificationDetail.Subject.Trim(),
                    notificationDetail.Body, notificationDetail.ResourceType, notificationDetail.Attachments);

                // UseSMS is nullable and null counts as false, which leaves SmsMessage unset. The
                // provider's telemetry and rate-limit handling read a null SmsMessage as no SMS.
                if (notificationDetail.UseSMS.GetValueOrDefault())
                {
                    detail.SmsMessage = _smsMessageBuilder.BuildSMSMessage(
                        _companyName,
                        notificationDetail.ToName,
                        notificationDetail.ToPhoneNumber,
                        notificationDetail.FormattedInvoiceAmount,
                        notificationDetail.IsPartPayment,
                        notificationDetail.HasOverdueInstallment
                    );
                }

                detail.EmailMessage = email;
                detail.Uid = notificationDetail.Uid;
                detail.ResourceType = notificationDetail.ResourceType;
                detail.FormTemplateName = notificationDetail.TemplateName;
                detail.LayoutType = notificationDetail.LayoutType;
                detail.AttachmentFileName = notificationDetail.FileName;
                detail.DocumentNumber = notificationDetail.DocumentNumber;
                container.NotificationDetails.Add(detail);
            }

            return container;
        }
    }
}
