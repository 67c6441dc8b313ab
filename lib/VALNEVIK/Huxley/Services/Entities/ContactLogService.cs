/*
 * Keeps contact logs through the StoreService base. The save and delete hooks both call
 * UpdateCard, which refreshes the card's contact dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Contact logs; each saved or deleted log keeps its card's last contacted and recontact dates up to date.</summary>
    public class ContactLogService : StoreService<IContactLog, ContactLog>, IContactLogService
    {
        public ContactLogService(CompanyFileDatabase database) : base(database)
        {
        }

        protected override IEnumerable<IValidationResult> Validate(IContactLog item)
        {
            if (!Database.Table<Card>().Any(c => c.Id == item.CardId))
            {
                yield return new ValidationResult(Severity.Error, nameof(IContactLog.CardId), "A contact log needs a card.");
            }
        }

        protected override void OnSaving(ContactLog record)
        {
            UpdateCard(record.CardId, record.RecontactDate);
        }

        protected override void OnDeleting(ContactLog record)
        {
            // Null keeps the card's recontact date on delete, and the log's own id is passed so
            // that log is left out of the last contacted date.
            UpdateCard(record.CardId, null, record.Id);
        }

        private void UpdateCard(int cardId, DateTime? recontactDate, int deletedLogId = 0)
        {
            var card = Database.Table<Card>().FirstOrDefault(c => c.Id == cardId);
            if (card == null)
            {
                return;
            }
            // The last contacted date is recomputed from all of the card's logs in Records.
            // Deleting the latest log moves it back to the one before, and deleting the only log
            // leaves it null.
            var logs = Records.Where(r => r.CardId == cardId && r.Id != deletedLogId).ToList();
            card.LastContactedDate = logs.Count == 0 ? (DateTime?)null : logs.Max(r => r.ContactDate);
            // A log without a recontact date leaves the card's date as it was.
            if (recontactDate.HasValue)
            {
                card.RecontactDate = recontactDate;
            }
        }
    }
}
