/*
 * Carries what is needed to send a document by email or SMS: recipient details, subject and body,
 * PDF name and form layout, printing settings, attachments, and document facts such as amount and
 * payment state.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class MessageWithFormParameters
    {
        public string To { get; set; } 
        public string Subject { get; set; }
        public string Body { get; set; }
        public string PdfFileName { get; set; }
        /// <summary>
        /// Defaults to NotApplicable; every other property starts as null or false until a caller
        /// sets it.
        /// </summary>
        public LayoutType LayoutType { get; set; } = LayoutType.NotApplicable;
        public EmailResourceType ResourceType { get; set; }
        public FormTemplateDefinition FormTemplateDefinition { get; set; }
        public FormPrintingParams FormPrintingParams { get; set; }
        public IEnumerable<IAttachmentContent> Attachments { get; set; }
        public Guid? EntityUid { get; set; }
        public string DocumentNumber { get; set; }
        public bool UseSms { get; set; }
        public string ToName { get; set; }
        public string ToPhoneNumber { get; set; }
        public string FormattedAmount { get; set; }
        /// <summary>
        /// Held separately from Attachments; neither list is merged into the other here.
        /// </summary>
        public IEnumerable<IAttachmentContent> AutoAttachments { get; set; }
        public bool IsPartPayment { get; set; }
        public bool HasOverdueInstallment { get; set; }
    }
}
