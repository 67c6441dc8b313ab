/*
 * Immutable description of one outgoing notification: the document's uid, number, layout and
 * attachments, the template and its category, the subject, body and recipient address, and
 * optional text-message details. The constructor is the only place values are set, and every
 * property is get-only afterwards.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities.Notification
{
    /// <summary>One document to send by e-mail, and by text message when asked: to whom, what it says and which form it uses.</summary>
    public class NotificationDetail
    {
        /// <summary>
        /// Stores every argument as passed with no checks, so null strings and a null attachment
        /// sequence are accepted. The six trailing parameters default to null or false, so callers
        /// sending e-mail only can leave them out.
        /// </summary>
        public NotificationDetail(Guid? uid, IEnumerable<IAttachmentContent> attachments, string documentNumber, LayoutType? layoutType,
            EmailResourceType resourceType, string fileName, string templateName, string body, string subject, string emailTo,
            string templateCategory, string templateSubCategory, bool? useSms = null, string toName = null, string toPhoneNumber = null,
            string formattedInvoiceAmount = null, bool isPartPayment = false, bool hasOverdueInstallment = false)
        {
            Uid = uid;
            // The sequence is kept as given, so a lazy query runs again each time it is
            // enumerated.
            Attachments = attachments;
            DocumentNumber = documentNumber;
            LayoutType = layoutType;
            ResourceType = resourceType;
            FileName = fileName;
            TemplateName = templateName;
            Body = body;
            Subject = subject;
            EmailTo = emailTo;
            TemplateCategory = templateCategory;
            TemplateSubCategory = templateSubCategory;
            // Nullable, so unset stays distinct from false.
            UseSMS = useSms;
            ToName = toName;
            ToPhoneNumber = toPhoneNumber;
            FormattedInvoiceAmount = formattedInvoiceAmount;
            // Both flags default to false when the caller leaves them out.
            IsPartPayment = isPartPayment;
            HasOverdueInstallment = hasOverdueInstallment;
        }

        public Guid? Uid { get; }
        public IEnumerable<IAttachmentContent> Attachments { get; }
        public string DocumentNumber { get; }
        public LayoutType? LayoutType { get; }
        public EmailResourceType ResourceType { get; }
        public string FileName { get; }
        public string TemplateName { get; }
        public string Body { get; }
        public string Subject { get; }
        public string EmailTo { get; }
        public string TemplateCategory { get; }
        public string TemplateSubCategory { get; }
        public bool? UseSMS { get; }
        public string ToName { get; }
        public string ToPhoneNumber { get; }
        public string FormattedInvoiceAmount { get; }
        public bool IsPartPayment { get; }
        public bool HasOverdueInstallment { get; }
    }
}
