/*
 * Stores general journals and keeps account balances in step through JournalRules. Insert and
 * update first turn any journal into a plain stored GeneralJournal. Validate checks the date,
 * number, lock period, tax accounts and balance of the lines with tax added. OnSaving and
 * OnDeleting post those lines to the balances. For an update, UpdateItem keeps the stored journal
 * in _replaced so that OnSaving can take its lines off before posting the new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// General journals. A journal is numbered GJ000001 and on when saved without a number, is
    /// refused unless it balances (tax included), and posts its lines and their tax to the account
    /// balances; a change or a deletion takes the old lines off first.
    /// </summary>
    public class GeneralAccountingService : StoreService<IGeneralAccountingEvent, GeneralJournal>, IGeneralAccountingService
    {
        private const string Prefix = "GJ";
        /// <summary>
        /// Set only while UpdateItem runs; null at every other time, so an insert posts no
        /// reversal.
        /// </summary>
        private GeneralJournal _replaced;

        public GeneralAccountingService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IGeneralAccountingEvent GetNewItem()
        {
            return new GeneralJournal { DateOccurred = DateTime.Today, UID = Guid.NewGuid() };
        }

        public string GetNextEventId()
        {
            return EventNumbers.Next(Records.Select(r => r.EventId), Prefix);
        }

        public override IGeneralAccountingEvent InsertItem(IGeneralAccountingEvent item, out IEnumerable<IValidationResult> results)
        {
            // A blank number is filled in before validation, so the duplicate number check sees
            // the number that will be stored.
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            // The caller's journal gets the UID too, not only the stored copy.
            item.UID = item.UID ?? Guid.NewGuid();
            var plain = Plain(item);
            var saved = base.InsertItem(plain, out results);
            // The stored copy gets its id from the insert, and a caller holding a GeneralJournal
            // gets that id written back. Other implementations are left without it.
            var journal = item as GeneralJournal;
            if (journal != null)
            {
                journal.Id = plain.Id;
            }
            return saved;
        }

        public override IGeneralAccountingEvent UpdateItem(IGeneralAccountingEvent item, out IEnumerable<IValidationResult> results)
        {
            // The stored journal is read before the update replaces it, because OnSaving needs its
            // old lines and date.
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(Plain(item), out results);
            }
            finally
            {
                // Cleared even when the update throws, so a failed update cannot reverse the wrong
                // lines on the next save.
                _replaced = null;
            }
        }

        /// <summary>A stored journal made from any journal, its lines plain stored lines; the journal given is left as it is.</summary>
        private static GeneralJournal Plain(IGeneralAccountingEvent item)
        {
            // A null line list becomes an empty one, so the checks and posting never meet null
            // lines.
            return new GeneralJournal
            {
                Id = item.Id,
                EventId = item.EventId,
                DateOccurred = item.DateOccurred,
                Memo = item.Memo,
                IsTaxInclusive = item.IsTaxInclusive,
                IsSale = item.IsSale,
                IsPurchase = item.IsPurchase,
                IsMigratedForeign = item.IsMigratedForeign,
                UID = item.UID,
                LifecycleUID = item.LifecycleUID,
                Lines = JournalRules.Copy(item.Lines ?? new List<IGeneralAccountingEventLine>())
            };
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(IGeneralAccountingEvent businessEvent)
        {
            // The preview shows the lines with tax added, as they would be posted. A line with no
            // memo takes the journal's.
            return JournalRules.WithTax(Database, businessEvent.Lines, businessEvent.IsTaxInclusive).Select(l => new JournalTransaction
            {
                AccountId = l.AccountId,
                Date = businessEvent.DateOccurred,
                Memo = l.Memo ?? businessEvent.Memo,
                Debit = l.IsCredit ? 0 : l.Amount,
                Credit = l.IsCredit ? l.Amount : 0
            }).ToList();
        }

        /// <summary>A new, unsaved journal that undoes the given one: each debit becomes a credit and each credit a debit.</summary>
        public IGeneralAccountingEvent GetReversal(IGeneralAccountingEvent businessEvent)
        {
            // No id or number is set, so saving the reversal inserts it as a new journal numbered
            // then. It is dated today, not on the original's date.
            return new GeneralJournal
            {
                DateOccurred = DateTime.Today,
                Memo = businessEvent.Memo,
                IsTaxInclusive = businessEvent.IsTaxInclusive,
                IsSale = businessEvent.IsSale,
                IsPurchase = businessEvent.IsPurchase,
                UID = Guid.NewGuid(),
                Lines = JournalRules.Copy(businessEvent.Lines, true)
            };
        }

        /// <summary>A journal dated before the lock date of locked periods can no longer be changed.</summary>
        public bool IsFinanciallyEditable(IGeneralAccountingEvent businessEvent)
        {
            var settings = Database.Single<CompanySettings>();
            // A date on the lock date itself can still be changed. For example, with a lock date
            // of 1 July, a journal of 30 June is locked and one of 1 July is not.
            return !(settings.LockPeriods && settings.LockDate.HasValue && businessEvent.DateOccurred.Date < settings.LockDate.Value.Date);
        }

        protected override IEnumerable<IValidationResult> Validate(IGeneralAccountingEvent item)
        {
            if (item.DateOccurred == default(DateTime))
            {
                yield return new ValidationResult(Severity.Error, nameof(IGeneralAccountingEvent.DateOccurred), "A date is required.");
            }
            if (!string.IsNullOrWhiteSpace(item.EventId) && Records.Any(r => r.Id != item.Id && r.EventId == item.EventId))
            {
                yield return new ValidationResult(Severity.Error, nameof(IGeneralAccountingEvent.EventId), "This journal number is already used.");
            }
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(IGeneralAccountingEvent.DateOccurred), "The date falls in a locked period.");
            }
            var taxCodes = Database.Table<TaxCode>();
            // IsCollected decides which tax account a line needs; when it is null, a credit line
            // counts as collected. Tax codes with a zero rate need no account.
            if (item.Lines.Any(l => taxCodes.Any(t => t.Id == l.TaxCodeId && t.Rate != 0 && ((l.IsCollected ?? l.IsCredit) ? t.CollectedAccountId : t.PaidAccountId) == null)))
            {
                yield return new ValidationResult(Severity.Error, "Lines", "A line's tax code has no account for the tax it collects or pays.");
            }
            // The balance check runs on the lines with tax added, the same lines that OnSaving
            // posts.
            foreach (var result in JournalRules.Check(Database, JournalRules.WithTax(Database, item.Lines, item.IsTaxInclusive)))
            {
                yield return result;
            }
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(IGeneralAccountingEvent item)
        {
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(IGeneralAccountingEvent.DateOccurred), "A journal in a locked period cannot be deleted.");
            }
        }

        protected override void OnSaving(GeneralJournal record)
        {
            if (_replaced != null)
            {
                // The old lines come off at their old date before the new ones post, so moving a
                // journal to another date moves its amounts as well.
                JournalRules.Post(Database, JournalRules.WithTax(Database, _replaced.Lines, _replaced.IsTaxInclusive), -1, _replaced.DateOccurred);
            }
            JournalRules.Post(Database, JournalRules.WithTax(Database, record.Lines, record.IsTaxInclusive), 1, record.DateOccurred);
        }

        protected override void OnDeleting(GeneralJournal record)
        {
            // Deleting posts the stored lines with a factor of -1, undoing what OnSaving posted
            // for them.
            JournalRules.Post(Database, JournalRules.WithTax(Database, record.Lines, record.IsTaxInclusive), -1, record.DateOccurred);
        }
    }
}
