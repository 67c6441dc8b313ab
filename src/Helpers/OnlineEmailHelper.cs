/*
 * Builds an outgoing email message from address strings, a body and a set of attachment files, and
 * measures the total attachment size of already built email content. Each attachment whose file
 * exists is passed to FileUploadService.Upload, and the returned reference is wrapped with a
 * resource description into an IEmailContent. Recipients come from a semicolon-separated list, and
 * each recipient gets one IEmailMessageTo entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.SendEmail;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.ARLive.Dynamic;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public static class OnlineEmailHelper
    {
        public static int CalculateEmailAttachmentSize(IEnumerable<IEmailContent> attachments)
        {
            // An empty collection returns 0 and never reaches Sum.
            if (attachments.IsNullOrEmpty())
            {
                return 0;
            }
            
            // Adds the byte lengths of each attachment's content, so attachments of 100 and 250
            // bytes give 350. Enumerable.Sum over int throws OverflowException if the total passes
            // int.MaxValue.
            return attachments.Sum(t => t.Attachment.Content.Length);
        }

        public static IEmailMessage CreateOnlineEmailMessage(IUIContext context,
                                                        string emailAddresses,
                                                        string ccAddress,
                                                        string replyAddress,
                                                        string fromAddress,
                                                        string subject,
                                                        string body,
                                                        EmailResourceType resourceType,
                                                        IEnumerable<IAttachmentContent> attachments)
        {

            // the body contains a space
            string htmlBody = string.IsNullOrEmpty(body) ? " " : body;

            var cc = ccAddress.TrimEnd().TrimEnd(';');
            var replyTo = replyAddress.TrimEnd().TrimEnd(';');
            var emailTo = emailAddresses.TrimEnd().TrimEnd(';');
            
            List<IEmailContent> emailContents = new List<IEmailContent>();
            if (attachments != null)
            {
                // i counts every input attachment, including ones skipped below, so it reflects
                // the position in the input and not the number of attachments added.
                int i = 1;
                foreach (var attachmentContent in attachments)
                {
                    // Attachments whose file is not found on disk are left out without any error.
                    if (File.Exists(attachmentContent.ContentLocation))
                    {
                        IEmailAttachment emailAttachment = ARLiveDynamicType<IEmailAttachment>.NewInstance();
                        emailAttachment.S3AttachmentReference = FileUploadService.Upload(context, attachmentContent.ContentLocation);
                        IResourceDescription resourceDescription = ARLiveDynamicType<IResourceDescription>.NewInstance();
                        // Only the input's first attachment is tagged with resourceType, and every
                        // later one gets the enum default. For example, if file 1 is missing and
                        // file 2 exists, file 2 still gets the default, and no attachment carries
                        // resourceType.
                        resourceDescription.Type = i == 1 ? resourceType : default(EmailResourceType);
                        resourceDescription.Uid = attachmentContent.Uid;
                        IEmailContent emailContent = ARLiveDynamicType<IEmailContent>.NewInstance();
                        emailContent.Attachment = emailAttachment;
                        emailContent.Description = resourceDescription;
                        emailContents.Add(emailContent);
                    }
                    i++;
                }
            }

            IEmailMessage emailMessage = ARLiveDynamicType<IEmailMessage>.NewInstance();  
            emailMessage.FromName = fromAddress;
            // The sender address is the cleaned reply-to address, and fromAddress is used only as
            // the display name.
            emailMessage.FromEmail = replyTo;
            emailMessage.CcToEmail = cc;
            // Each part is trimmed and used as both address and name. An empty list still yields
            // one recipient with an empty address, because splitting "" returns one empty string.
            var emailAddressSplitted = emailTo.Split(';');
            emailMessage.To = emailAddressSplitted.Select(t =>
                {
                    IEmailMessageTo to = ARLiveDynamicType<IEmailMessageTo>.NewInstance();
                    var toAddress = t.Trim();
                    to.ToEmail = toAddress;
                    to.ToName = toAddress;
                    return to;
                }).ToArray();
            emailMessage.Subject = subject;
            emailMessage.MessageBody = htmlBody;
            emailMessage.Content = emailContents;
            return emailMessage;
        }

        
    }
}
