/*
 * Stores inventory adjustments and keeps stock movements and journal postings in step with them.
 * Insert and update first copy the lines into stored line records. The base StoreService then
 * validates and calls OnSaving or OnDeleting. Post adds an item movement per line and posts the
 * lines from JournalLines; Unpost removes those movements and posts the same lines with the
 * opposite factor. During an update, _replaced holds the stored version so OnSaving can unpost it
 * before posting the new one.
 */
using System;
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
    /// Inventory adjustments. An adjustment saved without a number takes the next inventory
    /// journal number; each line moves its item's stock (an item movement) and posts its amount between
    /// the item's asset account and the line's account. A change or deletion takes the old
    /// postings off first.
    /// </summary>
    public class InventoryAdjustmentEventService : StoreService<IInventoryAdjustmentEvent, InventoryAdjustment>, IIntInventoryAdjustmentEventService
    {
        /// <summary>
        /// The stored adjustment being replaced; it is set only for the span of UpdateItem and
        /// cleared in finally, even when the save throws.
        /// </summary>
        private InventoryAdjustment _replaced;

        public InventoryAdjustmentEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IInventoryAdjustmentEvent GetNewItem()
        {
            return new InventoryAdjustment { DateOccurred = DateTime.Today };
        }

        public IInventoryAdjustmentEventLine GetNewLine()
        {
            return new InventoryAdjustmentLine();
        }

        public string GetNextEventId()
        {
            return InventoryJournalNumbers.Next(Database);
        }

        public override IInventoryAdjustmentEvent InsertItem(IInventoryAdjustmentEvent item, out IEnumerable<IValidationResult> results)
        {
            // A blank or whitespace number is filled in before validation, so an inserted
            // adjustment always has one.
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            // Lines are copied through CopyLines with their signs kept.
            item.Lines = StoredLines.Concrete<IInventoryAdjustmentEventLine, InventoryAdjustmentLine>(item.Lines, l => CopyLines(l, false));
            return base.InsertItem(item, out results);
        }

        public override IInventoryAdjustmentEvent UpdateItem(IInventoryAdjustmentEvent item, out IEnumerable<IValidationResult> results)
        {
            item.Lines = StoredLines.Concrete<IInventoryAdjustmentEventLine, InventoryAdjustmentLine>(item.Lines, l => CopyLines(l, false));
            // Looked up before the base update runs, so it holds the stored version; when none is
            // found, OnSaving only posts.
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

        /// <summary>The journal lines the adjustment posts: the item's asset account against the line's account.</summary>
        public IEnumerable<IJournalTransaction> PreviewEvent(IInventoryAdjustmentEvent businessEvent)
        {
            // Built from the same lines that posting uses, so the preview matches; e.g. +150
            // debits the asset account 150 and credits the line's account 150. Nothing is saved.
            return JournalLines(businessEvent).Select(l => (IJournalTransaction)new JournalTransaction
            {
                AccountId = l.AccountId,
                Date = businessEvent.DateOccurred,
                Memo = l.Memo,
                Debit = l.IsCredit ? 0 : l.Amount,
                Credit = l.IsCredit ? l.Amount : 0
            }).ToList();
        }

        /// <summary>A new, unsaved adjustment that undoes the given one: each line's units and amount change sign.</summary>
        public IInventoryAdjustmentEvent GetReversal(IInventoryAdjustmentEvent businessEvent)
        {
            // Dated today and without a number, so inserting it takes the next number; e.g. a line
            // of 5 units and 100 becomes -5 and -100, with the unit cost unchanged.
            return new InventoryAdjustment
            {
                DateOccurred = DateTime.Today,
                Memo = businessEvent.Memo,
                CategoryId = businessEvent.CategoryId,
                Lines = CopyLines(businessEvent.Lines, true)
            };
        }

        /// <summary>An adjustment dated before the lock date of locked periods can no longer be changed.</summary>
        public bool IsFinanciallyEditable(IInventoryAdjustmentEvent businessEvent)
        {
            var settings = Database.Single<CompanySettings>();
            // Locked only when locking is on, a lock date is set and the adjustment's date falls
            // strictly before it. Time of day is ignored, so an adjustment dated on the lock date
            // stays editable.
            return !(settings.LockPeriods && settings.LockDate.HasValue && businessEvent.DateOccurred.Date < settings.LockDate.Value.Date);
        }

        protected override IEnumerable<IValidationResult> Validate(IInventoryAdjustmentEvent item)
        {
            // As an iterator, every failing rule is reported, not just the first.
            if (item.DateOccurred == default(DateTime))
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryAdjustmentEvent.DateOccurred), "A date is required.");
            }
            // The number must not be used by another inventory adjustment; its own Id is excluded,
            // so re-saving unchanged passes.
            if (InventoryJournalNumbers.IsUsed(Database, item.EventId, typeof(InventoryAdjustment), item.Id))
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryAdjustmentEvent.EventId), "This inventory journal number is already used.");
            }
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryAdjustmentEvent.DateOccurred), "The date falls in a locked period.");
            }
            // Lines without an item are treated as blank rows and ignored here, in posting and in
            // movements.
            var lines = (item.Lines ?? new List<IInventoryAdjustmentEventLine>()).Where(l => l.ItemId != 0).ToList();
            if (lines.Count == 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryAdjustmentEvent.Lines), "An adjustment needs at least one item.");
            }
            var items = Database.Table<Item>();
            var accounts = Database.Table<Account>();
            foreach (var line in lines)
            {
                var stock = items.FirstOrDefault(i => i.Id == line.ItemId);
                if (stock == null || !stock.IsInventory || !stock.InventoriedAcctId.HasValue)
                {
                    yield return new ValidationResult(Severity.Error, nameof(IInventoryAdjustmentEvent.Lines), "Each line needs an inventoried item with an asset account.");
                }
                // A zero-amount line needs no account, since JournalLines skips it.
                if (line.Amount != 0 && !accounts.Any(a => a.Id == line.AccountId && !a.IsHeader))
                {
                    yield return new ValidationResult(Severity.Error, nameof(IInventoryAdjustmentEvent.Lines), "Each line with an amount needs a detail account.");
                }
            }
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(IInventoryAdjustmentEvent item)
        {
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryAdjustmentEvent.DateOccurred), "An adjustment in a locked period cannot be deleted.");
            }
        }

        /// <summary>
        /// The order matters: old movements and postings are removed first, then the new ones
        /// added, so an edit leaves only the new values; on insert _replaced is null.
        /// </summary>
        protected override void OnSaving(InventoryAdjustment record)
        {
            if (_replaced != null)
            {
                Unpost(_replaced);
            }
            Post(record);
        }

        protected override void OnDeleting(InventoryAdjustment record)
        {
            Unpost(record);
        }

        private void Post(InventoryAdjustment record)
        {
            // One movement per line with an item. A location of 0 is stored as none, and a missing
            // line memo falls back to the adjustment's memo.
            var movements = Database.Table<ItemMovement>();
            foreach (var line in record.Lines.Where(l => l.ItemId != 0))
            {
                movements.Add(new ItemMovement
                {
                    Id = Database.NextId<ItemMovement>(),
                    ItemId = line.ItemId,
                    LocationId = line.LocationId == 0 ? (int?)null : line.LocationId,
                    Date = record.DateOccurred,
                    Reference = record.EventId,
                    Memo = line.Memo ?? record.Memo,
                    Quantity = (double)line.UnitCount,
                    Amount = line.Amount
                });
            }
            // The factor 1 here and -1 in Unpost pair the two calls over the same lines and date.
            JournalRules.Post(Database, JournalLines(record), 1, record.DateOccurred);
        }

        private void Unpost(InventoryAdjustment record)
        {
            var movements = Database.Table<ItemMovement>();
            // Movements match by the adjustment's number and its items. The list is copied before
            // removal, so the table isn't changed while it is being read.
            foreach (var movement in movements.Where(m => m.Reference == record.EventId && record.Lines.Any(l => l.ItemId == m.ItemId)).ToList())
            {
                movements.Remove(movement);
            }
            JournalRules.Post(Database, JournalLines(record), -1, record.DateOccurred);
        }

        /// <summary>An increase debits the item's asset account and credits the line's account; a decrease the other way.</summary>
        private IList<IGeneralAccountingEventLine> JournalLines(IInventoryAdjustmentEvent businessEvent)
        {
            var items = Database.Table<Item>();
            var lines = new List<IGeneralAccountingEventLine>();
            foreach (var line in (businessEvent.Lines ?? new List<IInventoryAdjustmentEventLine>()).Where(l => l.Amount != 0))
            {
                // Lines whose item has no asset account are skipped, as are zero amounts.
                var assetAccountId = items.FirstOrDefault(i => i.Id == line.ItemId)?.InventoriedAcctId;
                if (!assetAccountId.HasValue)
                {
                    continue;
                }
                // The sign picks the direction: +150 debits the asset account and credits the
                // line's account; -40 credits the asset account 40 and debits the line's account
                // 40, so each pair balances.
                var increase = line.Amount > 0;
                var amount = Math.Abs(line.Amount);
                lines.Add(new GeneralJournalLine { AccountId = assetAccountId.Value, Amount = amount, IsCredit = !increase, Memo = line.Memo ?? businessEvent.Memo });
                lines.Add(new GeneralJournalLine { AccountId = line.AccountId, Amount = amount, IsCredit = increase, Memo = line.Memo ?? businessEvent.Memo });
            }
            return lines;
        }

        private static IList<IInventoryAdjustmentEventLine> CopyLines(IEnumerable<IInventoryAdjustmentEventLine> lines, bool reverse)
        {
            var sign = reverse ? -1 : 1;
            // Null lines give an empty list. Units and amount take the sign, while item, location,
            // cost, account, job and memo are copied unchanged.
            return (lines ?? Enumerable.Empty<IInventoryAdjustmentEventLine>()).Select(l => (IInventoryAdjustmentEventLine)new InventoryAdjustmentLine
            {
                ItemId = l.ItemId,
                LocationId = l.LocationId,
                UnitCount = sign * l.UnitCount,
                UnitCost = l.UnitCost,
                Amount = sign * l.Amount,
                AccountId = l.AccountId,
                JobId = l.JobId,
                Memo = l.Memo
            }).ToList();
        }
    }
}
