/*
 * Settlements of a supplier's debit against their bills and orders are created, checked, saved,
 * reversed and previewed here. Inserts fill in a number and UID and set Amount to the sum of the
 * lines. Updates recompute Amount and record the stored version in _replaced, so that OnSaving
 * undoes it before applying the new one. Apply posts the journal lines built by Postings and moves
 * AmountPaid on each target and on the debit, while PreviewEvent formats the same Postings without
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// A supplier's debit (a return or a discount, a bill with a negative balance) applied to
    /// their bills and orders. Saving one adds each line to what has been paid on its bill or
    /// order and takes the total off the debit's bill, so both balances due come down; orders'
    /// lines move the amount from payables to deposits paid. A change or a deletion undoes the
    /// old settlement first.
    /// </summary>
    public class SettlePurchaseReturnEventService : StoreService<ISettlePurchaseReturnEvent, SettlePurchaseReturn>, IIntSettlePurchaseReturnEventService
    {
        /// <summary>
        /// The stored version of the settlement being updated, read by OnSaving to undo it; it is
        /// null outside UpdateItem.
        /// </summary>
        private SettlePurchaseReturn _replaced;

        public SettlePurchaseReturnEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public ISettlePurchaseReturnEvent GetNewItem(IPurchaseEvent source)
        {
            // A new settlement takes the debit's card, account, category and currency from the
            // source bill and is dated today.
            return new SettlePurchaseReturn { PurchaseEventId = source.Id, CardId = source.CardId, AccountId = source.AccountId, CategoryId = source.CategoryId, ForeignCurrencyId = source.ForeignCurrencyId, CurrencyExchangeRate = source.CurrencyExchangeRate, DateOccurred = DateTime.Today };
        }

        public ISettlePurchaseReturnToPurchaseEventLine GetNewPurchaseEventLine()
        {
            return new SettlePurchaseReturnToPurchaseEventLine();
        }

        public ISettlePurchaseReturnToPurchaseOrderLine GetNewPurchaseOrderLine()
        {
            return new SettlePurchaseReturnToPurchaseOrderLine();
        }

        public string GetNextEventId()
        {
            // Numbers are made from the "DS" prefix and the numbers already held.
            return CashEventRules.NextNumber("DS", Records.Select(r => r.EventId));
        }

        /// <summary>Amounts are kept in the file's currency, so the settlement's own preview is its journal.</summary>
        public IEnumerable<IJournalTransaction> PreviewEventMulticurrency(ISettlePurchaseReturnEvent settlement, object settledJournals)
        {
            // settledJournals is not used.
            return PreviewEvent(settlement);
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(ISettlePurchaseReturnEvent businessEvent)
        {
            // Previews the same lines that Apply posts, under the "PJ" journal code.
            return CashEventRules.Preview(Postings(businessEvent), businessEvent.DateOccurred, businessEvent.Memo, "PJ");
        }

        public ISettlePurchaseReturnEvent GetReversal(ISettlePurchaseReturnEvent businessEvent)
        {
            // Negating the total and every line makes saving the reversal take off what the
            // original applied. Id and EventId are cleared, so the insert adds a new record with a
            // fresh number.
            var reversal = (SettlePurchaseReturn)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.EventId = null;
            reversal.DateOccurred = DateTime.Today;
            reversal.Amount.Value = -reversal.Amount.Value;
            foreach (var line in reversal.Lines)
            {
                line.Amount.Value = -line.Amount.Value;
            }
            return reversal;
        }

        public bool IsFinanciallyEditable(ISettlePurchaseReturnEvent businessEvent)
        {
            return CashEventRules.IsFinanciallyEditable(Database, businessEvent.DateOccurred);
        }

        public override ISettlePurchaseReturnEvent InsertItem(ISettlePurchaseReturnEvent item, out IEnumerable<IValidationResult> results)
        {
            var record = (SettlePurchaseReturn)item;
            // A number is assigned only when none is given, and a UID only when none exists.
            record.EventId = string.IsNullOrEmpty(record.EventId) ? GetNextEventId() : record.EventId;
            record.UID = record.UID ?? Guid.NewGuid();
            // Amount always becomes the sum of the lines, whatever the caller set.
            item.Amount.Value = item.Lines.Sum(l => l.Amount.Value);
            return base.InsertItem(item, out results);
        }

        public override ISettlePurchaseReturnEvent UpdateItem(ISettlePurchaseReturnEvent item, out IEnumerable<IValidationResult> results)
        {
            item.Amount.Value = item.Lines.Sum(l => l.Amount.Value);
            // Captures the stored version before the base update replaces it, and is cleared even
            // if the update throws.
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

        protected override IEnumerable<IValidationResult> Validate(ISettlePurchaseReturnEvent item)
        {
            var debit = Database.Table<PurchaseEvent>().FirstOrDefault(p => p.Id == item.PurchaseEventId);
            // before is the amount the stored version already applied, or 0 for a new settlement.
            var before = Records.FirstOrDefault(r => r.Id == item.Id)?.Amount.Value ?? 0;
            var total = item.Lines.Sum(l => l.Amount.Value);
            if (debit == null)
            {
                yield return new ValidationResult(Severity.Error, "PurchaseEventId", "The debit no longer exists.");
            }
            else if (total > before - debit.BalanceDue)
            {
                yield return new ValidationResult(Severity.Error, "Lines", string.Format("More is applied than the debit of {0:N2}.", before - debit.BalanceDue));
            }
            // Only bill lines are checked for supplier. When the debit is missing, its CardId is
            // null, so bills that have a card fail here too.
            foreach (var line in item.Lines.OfType<ISettlePurchaseReturnToPurchaseEventLine>())
            {
                var bill = Database.Table<PurchaseEvent>().FirstOrDefault(p => p.Id == line.PurchaseEventId);
                if (bill == null || bill.CardId != debit?.CardId)
                {
                    yield return new ValidationResult(Severity.Error, "Lines", "A debit is applied only to the same supplier's bills.");
                }
            }
            if (!CashEventRules.IsFinanciallyEditable(Database, item.DateOccurred))
            {
                yield return new ValidationResult(Severity.Error, "DateOccurred", "The date falls in a locked period.");
            }
        }

        protected override void OnSaving(SettlePurchaseReturn record)
        {
            if (_replaced != null)
            {
                // Undoing the old version first returns its amounts to the bills and the debit
                // before the new lines are applied.
                Apply(_replaced, -1);
            }
            Apply(record, 1);
        }

        protected override void OnDeleting(SettlePurchaseReturn record)
        {
            // Deleting reverses the amounts and postings the settlement made.
            Apply(record, -1);
        }

        private void Apply(ISettlePurchaseReturnEvent settlement, int sign)
        {
            JournalRules.Post(Database, Postings(settlement), sign, settlement.DateOccurred);
            var bills = Database.Table<PurchaseEvent>();
            var orders = Database.Table<PurchaseOrder>();
            foreach (var line in settlement.Lines)
            {
                // Any line that isn't an order line is treated as a bill line, so the cast throws
                // for other line types.
                Purchase target = line is ISettlePurchaseReturnToPurchaseOrderLine order
                    ? (Purchase)orders.FirstOrDefault(o => o.Id == order.PurchaseOrderId)
                    : bills.FirstOrDefault(b => b.Id == ((ISettlePurchaseReturnToPurchaseEventLine)line).PurchaseEventId);
                // A target that no longer exists is skipped without error.
                if (target != null)
                {
                    target.AmountPaid += sign * line.Amount.Value;
                }
            }
            var debit = bills.FirstOrDefault(b => b.Id == settlement.PurchaseEventId);
            if (debit != null)
            {
                // The debit's AmountPaid moves by the whole line total, the opposite way to its
                // targets. For example, applying 60 adds 60 to the bill's AmountPaid and takes 60
                // off the debit's.
                debit.AmountPaid -= sign * settlement.Lines.Sum(l => l.Amount.Value);
            }
        }

        /// <summary>Debit applied to an order leaves payables for the order's deposits paid; debit applied to bills stays in payables.</summary>
        private static IList<IGeneralAccountingEventLine> Postings(ISettlePurchaseReturnEvent settlement)
        {
            var postings = new List<IGeneralAccountingEventLine>();
            // Only lines on a different account from the settlement, with both accounts set and a
            // nonzero amount, post anything. Each one credits the settlement's account and debits
            // the line's account with the same amount, so the pair balances. For example, an order
            // line of 50 on a deposits account credits the settlement's account 50 and debits
            // deposits 50.
            foreach (var line in settlement.Lines.Where(l => l.AccountId.HasValue && l.AccountId != settlement.AccountId && settlement.AccountId.HasValue && l.Amount.Value != 0))
            {
                postings.Add(new GeneralJournalLine { AccountId = settlement.AccountId.Value, Amount = line.Amount.Value, IsCredit = true, Memo = settlement.Memo });
                postings.Add(new GeneralJournalLine { AccountId = line.AccountId.Value, Amount = line.Amount.Value, IsCredit = false, Memo = settlement.Memo });
            }
            return postings;
        }
    }
}
