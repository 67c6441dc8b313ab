/*
 * Uses StoreService for storage, and its OnSaving and OnDeleting hooks keep the ItemMovement table
 * and the journal in step with each build. InsertItem and UpdateItem first rebuild the lines as
 * BuildItemLine objects. UpdateItem also sets _replaced so that OnSaving unposts the stored build
 * before posting the new one. JournalLines is the one source of postings for PreviewEvent,
 * OnSaving and Unpost, so a preview shows what saving posts.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Lines;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Builds of items. A build saved without a number takes the next inventory journal number;
    /// each line moves its item's stock (an item movement) and its amount into or out of the
    /// item's asset account, and the amounts must total nil. A change or deletion takes the old
    /// postings off first.
    /// </summary>
    public class BuildItemEventService : StoreService<IBuildItemEvent, BuildItem>, IIntBuildItemEventService
    {
        /// <summary>
        /// Not null only while UpdateItem's base call runs; on an insert OnSaving sees null and
        /// unposts nothing.
        /// </summary>
        private BuildItem _replaced;

        public BuildItemEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IBuildItemEvent GetNewItem()
        {
            return new BuildItem { DateOccurred = DateTime.Today };
        }

        public string GetNextEventId()
        {
            return InventoryJournalNumbers.Next(Database);
        }

        public override IBuildItemEvent InsertItem(IBuildItemEvent item, out IEnumerable<IValidationResult> results)
        {
            // The number is taken before the base insert validates, so a generated number goes
            // through the already-used check just as a typed one does.
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            item.Lines = StoredLines.Concrete<IBuildItemEventLine, BuildItemLine>(item.Lines, l => CopyLines(l, false));
            return base.InsertItem(item, out results);
        }

        public override IBuildItemEvent UpdateItem(IBuildItemEvent item, out IEnumerable<IValidationResult> results)
        {
            item.Lines = StoredLines.Concrete<IBuildItemEventLine, BuildItemLine>(item.Lines, l => CopyLines(l, false));
            // Looked up before the base update runs; its lines and number are what Unpost uses to
            // find the old movements and postings.
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                // Cleared even when the update throws, so no later save unposts a build that is
                // not being replaced.
                _replaced = null;
            }
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(IBuildItemEvent businessEvent)
        {
            return JournalLines(businessEvent).Select(l => (IJournalTransaction)new JournalTransaction
            {
                // A line of -50 becomes a credit of 50 to its item's asset account and a line of
                // 50 a debit of 50, each dated and described from the build.
                AccountId = l.AccountId,
                Date = businessEvent.DateOccurred,
                Memo = businessEvent.Memo,
                Debit = l.IsCredit ? 0 : l.Amount,
                Credit = l.IsCredit ? l.Amount : 0
            }).ToList();
        }

        /// <summary>A new, unsaved build that undoes the given one: each line's units and amount change sign.</summary>
        public IBuildItemEvent GetReversal(IBuildItemEvent businessEvent)
        {
            // The reversal has no EventId, so inserting it takes the next inventory journal
            // number.
            return new BuildItem { DateOccurred = DateTime.Today, Memo = businessEvent.Memo, Lines = CopyLines(businessEvent.Lines, true) };
        }

        public bool IsFinanciallyEditable(IBuildItemEvent businessEvent)
        {
            var settings = Database.Single<CompanySettings>();
            // A build is locked only when LockPeriods is on, a LockDate is set and the build's
            // date is strictly before it; a build dated on the lock date stays editable.
            return !(settings.LockPeriods && settings.LockDate.HasValue && businessEvent.DateOccurred.Date < settings.LockDate.Value.Date);
        }

        protected override IEnumerable<IValidationResult> Validate(IBuildItemEvent item)
        {
            if (item.DateOccurred == default(DateTime))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBuildItemEvent.DateOccurred), "A date is required.");
            }
            if (InventoryJournalNumbers.IsUsed(Database, item.EventId, typeof(BuildItem), item.Id))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBuildItemEvent.EventId), "This inventory journal number is already used.");
            }
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBuildItemEvent.DateOccurred), "The date falls in a locked period.");
            }
            // Lines with ItemId 0 count as empty and are left out of every rule below.
            var lines = (item.Lines ?? new List<IBuildItemEventLine>()).Where(l => l.ItemId != 0).ToList();
            // Lines of +2 units at 300 and −5 units at −300 pass this rule and the next; two
            // positive lines, or amounts that total 10, fail.
            if (!lines.Any(l => l.UnitCount > 0) || !lines.Any(l => l.UnitCount < 0))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBuildItemEvent.Lines), "A build needs items taken out and items put in.");
            }
            if (lines.Sum(l => l.Amount) != 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(IBuildItemEvent.Lines), "The value of the items built must equal the value of the components.");
            }
            var items = Database.Table<Item>();
            if (lines.Any(l => !items.Any(i => i.Id == l.ItemId && i.IsInventory && i.InventoriedAcctId.HasValue)))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBuildItemEvent.Lines), "Each line needs an inventoried item with an asset account.");
            }
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(IBuildItemEvent item)
        {
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBuildItemEvent.DateOccurred), "A build in a locked period cannot be deleted.");
            }
        }

        protected override void OnSaving(BuildItem record)
        {
            if (_replaced != null)
            {
                // Unposting the replaced build first leaves only the new version's movements and
                // postings after an update.
                Unpost(_replaced);
            }
            var movements = Database.Table<ItemMovement>();
            foreach (var line in record.Lines.Where(l => l.ItemId != 0))
            {
                // Adds one movement per non-empty line, with a fresh id from NextId and a location
                // of 0 stored as null. The line's units and amount keep their signs, so a
                // component taken out moves stock down.
                movements.Add(new ItemMovement
                {
                    Id = Database.NextId<ItemMovement>(),
                    ItemId = line.ItemId,
                    LocationId = line.LocationId == 0 ? (int?)null : line.LocationId,
                    Date = record.DateOccurred,
                    Reference = record.EventId,
                    Memo = record.Memo,
                    Quantity = (double)line.UnitCount,
                    Amount = line.Amount
                });
            }
            // Posted with a factor of 1 on the build's date; Unpost posts the same lines with -1.
            JournalRules.Post(Database, JournalLines(record), 1, record.DateOccurred);
        }

        protected override void OnDeleting(BuildItem record)
        {
            Unpost(record);
        }

        private void Unpost(BuildItem record)
        {
            var movements = Database.Table<ItemMovement>();
            // Movements are matched by the build's number and the items on its lines; the matches
            // are copied to a list first so that removing from the table does not disturb the
            // loop.
            foreach (var movement in movements.Where(m => m.Reference == record.EventId && record.Lines.Any(l => l.ItemId == m.ItemId)).ToList())
            {
                movements.Remove(movement);
            }
            JournalRules.Post(Database, JournalLines(record), -1, record.DateOccurred);
        }

        /// <summary>Stock put in debits its item's asset account; stock taken out credits it.</summary>
        private IList<IGeneralAccountingEventLine> JournalLines(IBuildItemEvent businessEvent)
        {
            var items = Database.Table<Item>();
            // Lines with no amount, or whose item has no asset account, produce no posting; the
            // amount goes in as its absolute value.
            return (businessEvent.Lines ?? new List<IBuildItemEventLine>())
                .Where(l => l.Amount != 0)
                .Select(l => new { Line = l, AccountId = items.FirstOrDefault(i => i.Id == l.ItemId)?.InventoriedAcctId })
                .Where(l => l.AccountId.HasValue)
                .Select(l => (IGeneralAccountingEventLine)new GeneralJournalLine { AccountId = l.AccountId.Value, Amount = Math.Abs(l.Line.Amount), IsCredit = l.Line.Amount < 0, Memo = businessEvent.Memo })
                .ToList();
        }

        private static IList<IBuildItemEventLine> CopyLines(IEnumerable<IBuildItemEventLine> lines, bool reverse)
        {
            // Null lines give an empty list; with reverse set, units and amount change sign while
            // unit cost stays the same.
            var sign = reverse ? -1 : 1;
            return (lines ?? Enumerable.Empty<IBuildItemEventLine>()).Select(l => (IBuildItemEventLine)new BuildItemLine
            {
                ItemId = l.ItemId,
                LocationId = l.LocationId,
                UnitCount = sign * l.UnitCount,
                UnitCost = l.UnitCost,
                Amount = sign * l.Amount,
                JobId = l.JobId
            }).ToList();
        }
    }
}
