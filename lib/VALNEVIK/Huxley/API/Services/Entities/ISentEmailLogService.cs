/*
 * Lists logged e-mails sent between two UTC times. It records a new entry from the recipient,
 * subject, e-mail type and document number.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The log of e-mails sent from the company file.</summary>
    public interface ISentEmailLogService : IBusinessObjectService<ISentEmailLogProjection>
    {
        IEnumerable<ISentEmailLogProjection> GetSentEmails(DateTime fromUtc, DateTime toUtc);
        /// <summary>
        /// Record takes plain fields rather than a projection object.
        /// </summary>
        void Record(string to, string subject, EmailResourceType emailType, string documentNumber);
    }
}
