/*
 * Builds the email payload objects sent through the notification service. It splits
 * semicolon-separated address strings into recipient entries, uploads each attachment file that
 * exists and wraps the returned reference with a resource description, then assembles these into a
 * dynamic IEmailMessage instance. CalculateEmailAttachmentSize totals the content lengths of
 * attachments that are already built. Both methods are static and keep no state between calls.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.API.Entities.Notification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.ARLive.Dynamic;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public static class EmailMessageBuilder
    {
		/// <summary>
		/// Sums Attachment.Content.Length across the items, so contents of 100 and 250 give 350.
		/// The IsNullOrEmpty guard returns 0 instead of summing a missing sequence. Each item needs
		/// a non-null Attachment and Content, or the member access throws.
		/// </summary>
		public static int CalculateEmailAttachmentSize(IEnumerable<IEmailContent> attachments)
        {
            return attachments.IsNullOrEmpty()
                ? 0
                : attachments.Sum(t => t.Attachment.Content.Length);
        }

        #region CreateOnlineEmailMessage
        public static IEmailMessage CreateOnlineEmailMessage(IUIContext context, string emailAddresses, string ccAddress, string replyAddress, 
            string fromAddress, string subject, string body, EmailResourceType resourceType, IEnumerable<IAttachmentContent> attachments)
        {
            // A null or empty body is replaced by a single space, so MessageBody is never empty.
            string tempBody = string.IsNullOrEmpty(body) ? " " : body;

            // Trailing whitespace and semicolons are stripped here, and the split below also drops
            // empty entries, so "a@x;b@x;" yields two recipients.
            var ccToEmail = ccAddress.TrimEnd().TrimEnd(';');
            // The reply address, not fromAddress, becomes FromEmail; fromAddress is used only as
            // FromName below.
            var fromEmail = replyAddress.TrimEnd().TrimEnd(';');
            var toEmailAddresses = emailAddresses.TrimEnd().TrimEnd(';');
            
            var emailAttachments = new List<IEmailContent>();
            if (attachments != null)
            {
                // The counter advances for every input attachment, including ones whose file is
                // missing. Only the first input item can take resourceType, so if that item is
                // skipped, every kept attachment is tagged Document.
                int attachmentCounter = 1;
                foreach (var attachment in attachments)
                {
                    // An attachment whose ContentLocation does not name an existing file is
                    // silently left out of the message Content.
                    if (File.Exists(attachment.ContentLocation))
                    {
                        var emailAttachment = ARLiveDynamicType<IEmailAttachment>.NewInstance();

                        // The local file is uploaded and the location the upload returns is stored
                        // on the attachment as its reference.
                        var locs = FileUploadService.Upload(context, attachment.ContentLocation);
                        emailAttachment.S3AttachmentReference = locs;

                        var attaDescription = ARLiveDynamicType<IResourceDescription>.NewInstance();
                        attaDescription.Type = attachmentCounter == 1 ? resourceType : EmailResourceType.Document;
                        attaDescription.Uid = attachment.Uid;

                        var emailAttachmentContent = ARLiveDynamicType<IEmailContent>.NewInstance();
                        emailAttachmentContent.Attachment = emailAttachment;
                        emailAttachmentContent.Description = attaDescription;
                        emailAttachments.Add(emailAttachmentContent);
                    }
                    attachmentCounter++;
                }
            }

            var message = ARLiveDynamicType<IEmailMessage>.NewInstance();
            message.FromName = fromAddress;
            message.FromEmail = fromEmail;
            // Each cc entry is trimmed and used as both the address and the display name.
            message.CcToEmail = ccToEmail.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(t =>
            {
                var to = ARLiveDynamicType<IEmailMessageTo>.NewInstance();
                var emailInput = t.Trim();
                to.ToEmail = emailInput;
                to.ToName = emailInput;
                return to;
            }).ToArray();

            // To recipients are built the same way as the cc list: split on semicolons, trimmed,
            // with the address doubling as the name.
            message.To = toEmailAddresses.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(t =>
            {
                var to = ARLiveDynamicType<IEmailMessageTo>.NewInstance();
                var emailInput = t.Trim();
                to.ToEmail = emailInput;
                to.ToName = emailInput;
                return to;
            }).ToArray();
            message.Subject = subject;
            message.MessageBody = tempBody;
            message.Content = emailAttachments;
            return message;
        }

        #endregion
    }
}
