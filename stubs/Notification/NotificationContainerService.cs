// Working replacement of the online notification queue (e-mail and text messages sent for online
// company files, and the upload credentials for their attachments), which can't be had here: it
// keeps each message queued in its folder of this machine (OnlineServerFolder.For("Notification"),
// queue.json), refusing one with no subject or no one to send to as the queue does, and gives each
// upload a folder of the file store's replacement (stubs/Notification/S3FileUploader.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.ApplicationServices.Notification;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Services.Notification
{
    public class NotificationContainerService : INotificationContainerService
    {
        private readonly CompanyFileDatabase _database;

        public NotificationContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>A message as the queue keeps it.</summary>
        public class QueuedMessage
        {
            public Guid DataFileId { get; set; }
            public string CompanyName { get; set; }
            public string DocumentNumber { get; set; }
            public string From { get; set; }
            public List<string> To { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
            public List<string> Attachments { get; set; }
            public List<string> SmsTo { get; set; }
            public DateTime Queued { get; set; }
        }

        public INotificationContainerResult SendNotification(INotificationContainer container)
        {
            var messages = container.NotificationDetails.Select(d => new QueuedMessage
            {
                DataFileId = _database.Id, CompanyName = d.CompanyName, DocumentNumber = d.DocumentNumber, From = d.EmailMessage?.FromEmail, Subject = d.EmailMessage?.Subject, Body = d.EmailMessage?.MessageBody,
                To = (d.EmailMessage?.To ?? new IEmailMessageTo[0]).Select(t => t.ToEmail).Where(t => !string.IsNullOrWhiteSpace(t)).ToList(),
                Attachments = (d.EmailMessage?.Content ?? new IEmailContent[0]).Select(c => c.Attachment?.S3AttachmentReference?.KeyName).Where(k => k != null).ToList(),
                SmsTo = (d.SmsMessage?.To ?? new ISmsMessageTo[0]).Select(t => t.ToPhoneNumber).ToList(), Queued = DateTime.Now,
            }).ToList();
            var refused = messages.Where(m => m.SmsTo.Count == 0).SelectMany(m => string.IsNullOrWhiteSpace(m.Subject) ? new[] { "Subject" } : m.To.Count == 0 ? new[] { "ToEmail" } : new string[0])
                .Select(p => (IValidationResult)new ValidationResult(Severity.Error, p, p + " is needed.")).ToList();
            if (refused.Count == 0)
            {
                var file = Path.Combine(OnlineServerFolder.For("Notification"), "queue.json");
                var queue = File.Exists(file) ? JsonConvert.DeserializeObject<List<QueuedMessage>>(File.ReadAllText(file)) : new List<QueuedMessage>();
                queue.AddRange(messages);
                File.WriteAllText(file, JsonConvert.SerializeObject(queue, Formatting.Indented));
            }
            return new Result { WasSent = refused.Count == 0, ValidationResults = refused };
        }

        /// <summary>A new folder of the file's own in the file store, and the password of the upload.</summary>
        public IFileUploadCredential GetFileUploadCredential()
        {
            return new Credential { Path = _database.Id.ToString("N") + "/" + Guid.NewGuid().ToString("N"), UploadPassword = Guid.NewGuid().ToString("N") };
        }

        private class Result : INotificationContainerResult
        {
            public bool WasSent { get; set; }
            public IEnumerable<IValidationResult> ValidationResults { get; set; }
        }

        private class Credential : IFileUploadCredential
        {
            public string Path { get; set; }
            public string UploadPassword { get; set; }
        }
    }
}
