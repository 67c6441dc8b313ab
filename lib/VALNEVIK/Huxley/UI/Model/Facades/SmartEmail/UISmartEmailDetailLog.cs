/*
 * Wraps one sent e-mail log projection for display. It turns the UTC send time into local time and
 * the recipient string into one delivery entry per address. Every entry carries the log's single
 * status, so the key status comes from that one status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SmartEmail
{
    /// <summary>A line of the sent e-mail log.</summary>
    public class UISmartEmailDetailLog : UIObject<ISentEmailLogProjection>
    {
        public UISmartEmailDetailLog()
        {
        }

        public UISmartEmailDetailLog(ISentEmailLogProjection log) : base(log)
        {
        }

        public DateTime SentDate => BusinessObject.SentUtcDateTime.ToLocalTime();

        public EmailResourceType EmailType => BusinessObject.EmailType;

        public string DocumentNumber => BusinessObject.DocumentNumber;

        public string Subject => BusinessObject.Subject;

        public string Recipients => BusinessObject.Recipients;

        /// <summary>
        /// Splits on semicolons and commas and drops empty pieces; e.g. "a@x; b@y,," gives two
        /// entries, "a@x" and "b@y", both with the log's Status. A null recipient string gives an
        /// empty list.
        /// </summary>
        public IEnumerable<EmailDeliveryInfo> DeliveryStatuses =>
            (BusinessObject.Recipients ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => new EmailDeliveryInfo { Email = a.Trim(), Status = BusinessObject.Status }).ToList();

        /// <summary>Failed when any recipient failed, else queued when any is still queued.</summary>
        public EmailDeliveryStatus KeyDeliveryStatus
        {
            get
            {
                // With no recipients the list is empty, so the result is None whatever the log's
                // status.
                var statuses = DeliveryStatuses.Select(d => GetEmailDeliveryStatus(d.Status)).ToList();
                return statuses.Contains(EmailDeliveryStatus.Failed) ? EmailDeliveryStatus.Failed
                    : statuses.Contains(EmailDeliveryStatus.Queued) ? EmailDeliveryStatus.Queued : EmailDeliveryStatus.None;
            }
        }

        /// <summary>
        /// Parses the status name ignoring case; "failed" gives Failed, while null, empty or
        /// unknown text gives None.
        /// </summary>
        public static EmailDeliveryStatus GetEmailDeliveryStatus(string status)
        {
            EmailDeliveryStatus result;
            return Enum.TryParse(status, true, out result) ? result : EmailDeliveryStatus.None;
        }
    }
}
