/*
 * Records stock moves between locations and turns each one into item movements. Saving first
 * rebuilds the lines as concrete line objects and gives a blank number the next inventory journal
 * number. OnSaving then adds one movement per line, valued at the item's running average cost. An
 * update first keeps the stored move in _replaced, so its old movements are removed before the new
 * ones are added. Deleting removes the movements the same way, and a reversal builds a new move
 * with every count negated. No journal lines are ever produced, so only the movement table
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Moves of items' stock between locations. A move saved without a number takes the next
    /// inventory journal number; each line moves its item's stock at the location, valued at the
    /// item's average cost, so the item's stock and value in all stay the same and no journal is
    /// posted. A change or deletion takes the old movements off first.
    /// </summary>
    public class InventoryMoveEventService : StoreService<IInventoryMoveEvent, InventoryMove>, IIntInventoryMoveEventService
    {
        /// <summary>
        /// The stored version of the move being updated. It is set only while UpdateItem runs, so
        /// that OnSaving can take its old movements off before posting the new ones; it is null at
        /// all other times.
        /// </summary>
        private InventoryMove _replaced;

        public InventoryMoveEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IInventoryMoveEvent GetNewItem()
        {
            return new InventoryMove { InventoryDateOccurred = DateTime.Today };
        }

        public IInventoryMoveEventLine GetNewLine()
        {
            return new InventoryMoveLine();
        }

        public override IInventoryMoveEvent InsertItem(IInventoryMoveEvent item, out IEnumerable<IValidationResult> results)
        {
            // An empty or whitespace number counts as none, so only a move left blank is numbered.
            // A number typed in is kept, and Validate later checks it for reuse.
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = InventoryJournalNumbers.Next(Database);
            }
            // Lines are rebuilt as InventoryMoveLine objects with the same item, location and
            // count, so the stored move never holds the caller's own line objects. Null lines
            // become an empty list, which Validate then rejects.
            item.Lines = StoredLines.Concrete<IInventoryMoveEventLine, InventoryMoveLine>(item.Lines, l => CopyLines(l, false));
            return base.InsertItem(item, out results);
        }

        public override IInventoryMoveEvent UpdateItem(IInventoryMoveEvent item, out IEnumerable<IValidationResult> results)
        {
            item.Lines = StoredLines.Concrete<IInventoryMoveEventLine, InventoryMoveLine>(item.Lines, l => CopyLines(l, false));
            // The stored record is read before the save, so the old number and lines are known
            // even if the caller changed them; Unpost matches on exactly those.
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                // Cleared in finally, so a failed update leaves nothing behind for a later save to
                // unpost.
                _replaced = null;
            }
        }

        /// <summary>A move posts no journal lines: the stock's value stays in the items' asset accounts.</summary>
        public IEnumerable<IJournalTransaction> PreviewEvent(IInventoryMoveEvent businessEvent)
        {
            return new List<IJournalTransaction>();
        }

        public IInventoryMoveEvent GetReversal(IInventoryMoveEvent businessEvent)
        {
            // The reversal is dated today and has no number, so inserting it takes the next one.
            // Each count is negated: -5 at A and +5 at B become +5 at A and -5 at B, which puts
            // the stock back.
            return new InventoryMove { InventoryDateOccurred = DateTime.Today, Memo = businessEvent.Memo, Lines = CopyLines(businessEvent.Lines, true) };
        }

        public bool IsFinanciallyEditable(IInventoryMoveEvent businessEvent)
        {
            var settings = Database.Single<CompanySettings>();
            // A move is locked only when period locking is on, a lock date is set and the move's
            // date falls strictly before it, comparing dates without times. With a lock date of 1
            // July, a move dated 30 June is locked and one dated 1 July is not.
            return !(settings.LockPeriods && settings.LockDate.HasValue && businessEvent.InventoryDateOccurred.Date < settings.LockDate.Value.Date);
        }

        protected override IEnumerable<IValidationResult> Validate(IInventoryMoveEvent item)
        {
            var lines = item.Lines ?? new List<IInventoryMoveEventLine>();
            if (lines.Count == 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryMoveEvent.Lines), "A move needs at least one item moved.");
            }
            // Per item, the signed counts must cancel. -5 at one location and +5 at another sum to
            // 0 and pass, while -5 and +3 leave -2 and fail.
            if (lines.GroupBy(l => l.ItemId).Any(g => g.Sum(l => l.UnitCount) != 0))
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryMoveEvent.Lines), "Each item's units moved out must equal its units moved in.");
            }
            var locations = Database.Table<Location>();
            if (lines.Any(l => !locations.Any(loc => loc.Id == l.LocationId)))
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryMoveEvent.Lines), "Each line needs a stored location.");
            }
            // The move's own type and id are passed, so saving an existing move under its
            // unchanged number is not reported as a clash with itself.
            if (InventoryJournalNumbers.IsUsed(Database, item.EventId, typeof(InventoryMove), item.Id))
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryMoveEvent.EventId), "This inventory journal number is already used.");
            }
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(IInventoryMoveEvent.InventoryDateOccurred), "The date falls in a locked period.");
            }
        }

        protected override void OnSaving(InventoryMove record)
        {
            if (_replaced != null)
            {
                // The old movements must go before the average costs below are read; otherwise the
                // old move's quantities and amounts would still count in them.
                Unpost(_replaced);
            }
            var movements = Database.Table<ItemMovement>();
            foreach (var line in record.Lines)
            {
                var itemMovements = movements.Where(m => m.ItemId == line.ItemId).ToList();
                var onHand = itemMovements.Sum(m => m.Quantity);
                // Average cost is the item's total movement amount over its total quantity across
                // all locations, read again for each line. For example, 10 units worth 100 give 10
                // a unit, so a line of -4 units carries -40. With nothing, or less than nothing,
                // on hand the cost is 0.
                var averageCost = onHand > 0 ? itemMovements.Sum(m => m.Amount) / (decimal)onHand : 0m;
                // The movement keeps the line's signed count and takes the move's number as its
                // reference, which is what Unpost matches on.
                movements.Add(new ItemMovement
                {
                    Id = Database.NextId<ItemMovement>(),
                    ItemId = line.ItemId,
                    LocationId = line.LocationId,
                    Date = record.InventoryDateOccurred,
                    Reference = record.EventId,
                    Memo = record.Memo,
                    Quantity = (double)line.UnitCount,
                    Amount = line.UnitCount * averageCost
                });
            }
        }

        protected override void OnDeleting(InventoryMove record)
        {
            Unpost(record);
        }

        private void Unpost(InventoryMove record)
        {
            var movements = Database.Table<ItemMovement>();
            // Only movements carrying the move's number and an item that appears on the move are
            // removed. Movements of other items with the same reference stay.
            foreach (var movement in movements.Where(m => m.Reference == record.EventId && record.Lines.Any(l => l.ItemId == m.ItemId)).ToList())
            {
                movements.Remove(movement);
            }
        }

        private static IList<IInventoryMoveEventLine> CopyLines(IEnumerable<IInventoryMoveEventLine> lines, bool reverse)
        {
            var sign = reverse ? -1 : 1;
            // A null list gives an empty one. Reversing only flips the sign of each count and
            // keeps the item and location.
            return (lines ?? Enumerable.Empty<IInventoryMoveEventLine>()).Select(l => (IInventoryMoveEventLine)new InventoryMoveLine { ItemId = l.ItemId, LocationId = l.LocationId, UnitCount = sign * l.UnitCount }).ToList();
        }
    }
}
