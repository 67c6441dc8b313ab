using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Notification;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>An e-mail sent from the company file: its document, recipients and delivery status.</summary>
    public interface ISentEmailLogProjection : IBusinessObject
    {
        EmailResourceType EmailType { get; set; }
        string DocumentNumber { get; set; }
        string Subject { get; set; }
        string Recipients { get; set; }
        DateTime SentUtcDateTime { get; set; }
        string Status { get; set; }
    }
}
