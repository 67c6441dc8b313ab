/*
 * A log record of one sent e-mail: its type, document number, subject, recipients as one string,
 * send time in UTC and status text; IsNew holds only while Id is 0.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.Data
{
    public class SentEmailLog : ISentEmailLogProjection
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public EmailResourceType EmailType { get; set; }
        public string DocumentNumber { get; set; }
        public string Subject { get; set; }
        public string Recipients { get; set; }
        public DateTime SentUtcDateTime { get; set; }
        public string Status { get; set; }
    }
}
