using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Sent e-mails kept in the company file. A message handed to the outbox is queued: it is sent
    /// when a mail program takes it from there.
    /// </summary>
    public class SentEmailLogService : StoreService<ISentEmailLogProjection, SentEmailLog>, ISentEmailLogService
    {
        public SentEmailLogService(CompanyFileDatabase database) : base(database)
        {
        }

        public IEnumerable<ISentEmailLogProjection> GetSentEmails(DateTime fromUtc, DateTime toUtc)
        {
            return Records.Where(r => r.SentUtcDateTime >= fromUtc && r.SentUtcDateTime <= toUtc).OrderByDescending(r => r.SentUtcDateTime).ToList();
        }

        public void Record(string to, string subject, EmailResourceType emailType, string documentNumber)
        {
            InsertItem(new SentEmailLog
            {
                EmailType = emailType,
                DocumentNumber = documentNumber,
                Subject = subject,
                Recipients = to,
                SentUtcDateTime = DateTime.UtcNow,
                Status = EmailDeliveryStatus.Queued.ToString()
            });
        }
    }
}
