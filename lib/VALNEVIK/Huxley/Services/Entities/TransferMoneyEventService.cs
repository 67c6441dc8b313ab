/*
 * Stores money transfers through StoreService and posts their journal effect through JournalRules.
 * A save posts the to-account as a debit and the from-account as a credit. An update first posts
 * the stored version with sign -1, and a delete posts the record with sign -1. Validation requires
 * a date outside locked periods, a unique reference, two distinct detail accounts and a positive
 * amount; templates can reuse the account and amount rules through Check.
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
    /// Transfers of money between two accounts, numbered TM000001 and on when saved without a
    /// reference. A transfer credits its from account and debits its to account; a change or a
    /// deletion takes the old transfer off first.
    /// </summary>
    public class TransferMoneyEventService : StoreService<ITransferMoneyEvent, TransferMoney>, ITransferMoneyEventService
    {
        private const string Prefix = "TM";
        /// <summary>
        /// Set only while UpdateItem runs, to the record in Records with the updated item's Id, so
        /// OnSaving can take the old postings off. The finally block clears it even when the update
        /// throws, so a later insert never reverses a stale transfer.
        /// </summary>
        private TransferMoney _replaced;

        public TransferMoneyEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override ITransferMoneyEvent GetNewItem()
        {
            // New transfers start dated today and carry no reference, so InsertItem will number
            // them.
            return new TransferMoney { TransferDate = DateTime.Today };
        }

        public string GetNextEventId()
        {
            return EventNumbers.Next(Records.Select(r => r.EventId), Prefix);
        }

        public override ITransferMoneyEvent InsertItem(ITransferMoneyEvent item, out IEnumerable<IValidationResult> results)
        {
            // A reference the user gives is kept, and Validate still rejects it if another
            // transfer already uses it.
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            return base.InsertItem(item, out results);
        }

        public override ITransferMoneyEvent UpdateItem(ITransferMoneyEvent item, out IEnumerable<IValidationResult> results)
        {
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                _replaced = null;
            }
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(ITransferMoneyEvent businessEvent)
        {
            // Builds, without saving, the journal lines that OnSaving would post. For 250 from
            // account 1 to account 2, this gives account 2 debit 250 and account 1 credit 250. An
            // undated transfer previews as dated today.
            return Lines(businessEvent).Select(l => new JournalTransaction
            {
                AccountId = l.AccountId,
                Date = businessEvent.TransferDate ?? DateTime.Today,
                Memo = businessEvent.Memo,
                Debit = l.IsCredit ? 0 : l.Amount,
                Credit = l.IsCredit ? l.Amount : 0
            }).ToList();
        }

        /// <summary>A new, unsaved transfer that moves the money back.</summary>
        public ITransferMoneyEvent GetReversal(ITransferMoneyEvent businessEvent)
        {
            // The accounts are swapped and the date is today. EventId is left blank, so inserting
            // the reversal gives it the next TM number.
            return new TransferMoney
            {
                TransferDate = DateTime.Today,
                Amount = businessEvent.Amount,
                Memo = businessEvent.Memo,
                AccountFromId = businessEvent.AccountToId,
                AccountToId = businessEvent.AccountFromId
            };
        }

        /// <summary>A transfer dated before the lock date of locked periods can no longer be changed.</summary>
        public bool IsFinanciallyEditable(ITransferMoneyEvent businessEvent)
        {
            var settings = Database.Single<CompanySettings>();
            // A transfer is locked only when locking is on, a lock date is set, the transfer has a
            // date and that date falls strictly before the lock date. A transfer dated on the lock
            // date itself is still editable, and an undated one always is.
            return !(settings.LockPeriods && settings.LockDate.HasValue && businessEvent.TransferDate.HasValue && businessEvent.TransferDate.Value.Date < settings.LockDate.Value.Date);
        }

        /// <summary>The rules a transfer's accounts and amount keep, for transfers and their templates.</summary>
        public static IEnumerable<IValidationResult> Check(CompanyFileDatabase database, int? fromId, int? toId, decimal amount)
        {
            var accounts = database.Table<Account>();
            // The check passes only when some non-header account has this id. A null id matches no
            // account, so it gets the error.
            if (accounts.All(a => a.Id != fromId || a.IsHeader))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITransferMoneyEvent.AccountFromId), "Choose a detail account to transfer from.");
            }
            if (accounts.All(a => a.Id != toId || a.IsHeader))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITransferMoneyEvent.AccountToId), "Choose a detail account to transfer to.");
            }
            // Two null ids are not caught here, because both account checks above already report
            // them.
            if (fromId.HasValue && fromId == toId)
            {
                yield return new ValidationResult(Severity.Error, nameof(ITransferMoneyEvent.AccountToId), "Money cannot be transferred to the account it comes from.");
            }
            // Zero fails along with negatives.
            if (amount <= 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(ITransferMoneyEvent.Amount), "The amount must be more than zero.");
            }
        }

        protected override IEnumerable<IValidationResult> Validate(ITransferMoneyEvent item)
        {
            if (!item.TransferDate.HasValue)
            {
                yield return new ValidationResult(Severity.Error, nameof(ITransferMoneyEvent.TransferDate), "A date is required.");
            }
            else if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITransferMoneyEvent.TransferDate), "The date falls in a locked period.");
            }
            // Blank references are not compared. Set references must differ exactly from every
            // other transfer's reference.
            if (!string.IsNullOrWhiteSpace(item.EventId) && Records.Any(r => r.Id != item.Id && r.EventId == item.EventId))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITransferMoneyEvent.EventId), "This reference is already used.");
            }
            // Yields the account and amount results after the date and reference results.
            foreach (var result in Check(Database, item.AccountFromId, item.AccountToId, item.Amount))
            {
                yield return result;
            }
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(ITransferMoneyEvent item)
        {
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(ITransferMoneyEvent.TransferDate), "A transfer in a locked period cannot be deleted.");
            }
        }

        protected override void OnSaving(TransferMoney record)
        {
            if (_replaced != null)
            {
                // The old version is taken off with sign -1 before the new one is posted with sign
                // 1, so a changed amount or account leaves only the new effect. Both steps rely on
                // a date being present, which Validate requires.
                JournalRules.Post(Database, Lines(_replaced), -1, _replaced.TransferDate.Value);
            }
            JournalRules.Post(Database, Lines(record), 1, record.TransferDate.Value);
        }

        protected override void OnDeleting(TransferMoney record)
        {
            // Deleting posts the record's lines with sign -1, undoing its original posting.
            JournalRules.Post(Database, Lines(record), -1, record.TransferDate.Value);
        }

        private static IList<IGeneralAccountingEventLine> Lines(ITransferMoneyEvent transfer)
        {
            return new List<IGeneralAccountingEventLine>
            {
                new GeneralJournalLine { AccountId = transfer.AccountToId ?? 0, Amount = transfer.Amount },
                new GeneralJournalLine { AccountId = transfer.AccountFromId ?? 0, Amount = transfer.Amount, IsCredit = true }
            };
        }
    }
}
