/*
 * Settable details of one notification: the company name, free-form e-mail properties keyed by
 * name, how the content is delivered, the e-mail and text messages, and the document's resource
 * type, form template, layout, attachment file name and number. Uid and LayoutType are nullable,
 * so either one may be left unset.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.ApplicationServices.Notification
{
    /// <summary>One notification of a batch: the e-mail, an optional text message, and the document it sends.</summary>
    public interface INotificationDetails
    {
        string CompanyName { get; set; }
        IDictionary<string, object> EmailProperties { get; set; }
        ContentDelivery ContentDelivery { get; set; }
        IEmailMessage EmailMessage { get; set; }
        ISmsMessage SmsMessage { get; set; }
        Guid? Uid { get; set; }
        EmailResourceType ResourceType { get; set; }
        string FormTemplateName { get; set; }
        LayoutType? LayoutType { get; set; }
        string AttachmentFileName { get; set; }
        string DocumentNumber { get; set; }
    }
}
