/*
 * Keeps bills in the company file and turns every save or deletion into ledger, supplier register
 * and stock entries. InsertItem and UpdateItem run PurchaseRules.Prepare first, then the base
 * store, whose Validate, OnSaving and OnDeleting hooks here check the bill and post or unpost it
 * through Post and JournalLines. During UpdateItem, _replaced holds the stored version so OnSaving
 * can take its postings off before the new ones go on. PreviewEvent feeds JournalLines the result
 * of Database.Copy without storing anything, and a bill from GetReversal is settled against its
 * original when InsertItem stores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Bills. Saving one numbers it, works out its totals and posts it: the total is credited to
    /// the linked payables account, each line's amount before tax is debited to its expense or
    /// inventory account and the tax to its tax code's paid account. The purchase is added to the
    /// supplier's monthly register and items bought come into stock at their cost. The lines
    /// posted are kept on the bill, so a change or a deletion takes exactly them off first.
    /// </summary>
    public class PurchaseEventService : StoreService<IPurchaseEvent, PurchaseEvent>, IIntPurchaseEventService
    {
        /// <summary>
        /// Non-null only inside UpdateItem; OnSaving reads it to reverse the stored version's
        /// postings, so an insert, where it is null, reverses nothing.
        /// </summary>
        private PurchaseEvent _replaced;

        public PurchaseEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IPurchaseEvent GetNewItem()
        {
            // AccountId is the linked payables account, or null when none is linked, which
            // Validate then reports unless the bill is historical.
            return new PurchaseEvent { DateOccurred = DateTime.Today, DueDate = DateTime.Today, Uid = Guid.NewGuid(), AccountId = PayablesAccountId() };
        }

        public string GetNextEventId()
        {
            return PurchaseRules.NextNumber(Records);
        }

        /// <summary>Miscellaneous purchases are numbered with the others.</summary>
        public string GetNextMiscEventId()
        {
            return GetNextEventId();
        }

        public IPurchaseEventItemLine GetNewItemLine()
        {
            return new PurchaseItemLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseEventHeaderLine GetNewHeaderLine()
        {
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.Header };
        }

        public IPurchaseEventSubTotalLine GetNewSubTotalLine()
        {
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.SubTotal };
        }

        /// <summary>The freight line, on the linked freight expense account.</summary>
        public IPurchaseEventFreightLine GetNewFreightLine()
        {
            // With no freight account linked the line's account is null, and Validate rejects it
            // once the line has an amount.
            return new PurchaseLine { LineType = EnterPurchasesLineTypes.Freight, Description = "Freight", AccountId = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.PurchaseFreight)?.AccountId };
        }

        public IPurchaseEventMiscellaneousLine GetNewMiscellaneousLine()
        {
            return new PurchaseMiscellaneousLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseEventProfessionalLine GetNewProfessionalLine()
        {
            return new PurchaseProfessionalLine { LineType = EnterPurchasesLineTypes.Transaction };
        }

        public IPurchaseEvent GetNewFinanceCharge()
        {
            // Tax inclusive, so JournalLines takes each line's tax out of its amount to find the
            // net.
            var charge = (PurchaseEvent)GetNewItem();
            charge.IsTaxInclusive = true;
            return charge;
        }

        public IPurchaseEventLine GetNewLine()
        {
            return new PurchaseLine();
        }

        public IPurchaseEvent GetNewDiscount(IPurchaseEvent bill, decimal discount)
        {
            return NewDiscount(bill.CardId, bill.AccountId, discount);
        }

        public IPurchaseEvent GetNewDiscount(IPurchaseOrder order, decimal discount)
        {
            return NewDiscount(order.CardId, order.AccountId, discount);
        }

        /// <summary>A debit taking the discount off what is owed, credited to the linked discounts received account.</summary>
        private IPurchaseEvent NewDiscount(int? cardId, int? accountId, decimal discount)
        {
            var debit = (PurchaseEvent)GetNewItem();
            debit.CardId = cardId;
            debit.AccountId = accountId;
            debit.IsTaxInclusive = true;
            var discounts = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.DiscountsReceived)?.AccountId;
            // The negated amount makes Line post it the other way: a discount of 25 with no tax is
            // a line of -25, credited as 25 to discounts received. A null discounts account fails
            // Validate.
            debit.Lines.Add(new PurchaseLine { Description = "Discount", Amount = -discount, AccountId = discounts });
            return debit;
        }

        public void ReimburseExpenses(int purchaseEventId, int lineId)
        {
            // lineId is used as a position in Lines, not compared with line Ids, and First throws
            // when no purchase has the Id. Each call flips the flag, so two calls cancel out.
            var line = Records.First(r => r.Id == purchaseEventId).Lines[lineId];
            line.IsReimbursed = !line.IsReimbursed;
            Database.Save();
        }

        public void UpdateDocumentAction(IEnumerable<int> purchaseIds, DocumentAction documentAction)
        {
            // Ids matching no purchase are skipped; a single Save covers every change.
            foreach (var purchase in Records.Where(r => purchaseIds.Contains(r.Id)))
            {
                purchase.DocumentAction = documentAction;
            }
            Database.Save();
        }

        public override IPurchaseEvent InsertItem(IPurchaseEvent item, out IEnumerable<IValidationResult> results)
        {
            // Prepare runs first so the purchase number is filled in before the next line copies
            // it into EventId, and the base insert validates and posts the prepared bill.
            PurchaseRules.Prepare(Database, (PurchaseEvent)item, Records);
            ((PurchaseEvent)item).EventId = ((PurchaseEvent)item).PurchaseNumber;
            var saved = base.InsertItem(item, out results);
            // Set by GetReversal; the reversal is settled against its original only once it is
            // stored and has an Id.
            if (((PurchaseEvent)item).ReversedId.HasValue)
            {
                ApplyReversal(saved.Id, ((PurchaseEvent)item).ReversedId.Value);
            }
            return saved;
        }

        /// <summary>A reversal and the purchase it reverses are settled against each other, up to what is still owed, so both are closed: the reversal's debit applied to the bill, or a debit reversed applied to its reversal.</summary>
        private void ApplyReversal(int reversalId, int reversedId)
        {
            var reversal = Records.First(b => b.Id == reversalId);
            // Ordered by balance due, bills[0] is the one owed least, normally the debit with a
            // negative balance, and bills[1] the other.
            var bills = new[] { reversal, Records.First(b => b.Id == reversedId) }.OrderBy(b => b.BalanceDue).ToList();
            // If the bill's balance due is 100 and the reversal's -100, this gives min(100, 100) =
            // 100; with 60 of the bill already paid, min(100, 40) = 40.
            var amount = Math.Min(-bills[0].BalanceDue, bills[1].BalanceDue);
            // Nothing is settled when either side is already closed, e.g. a fully paid bill gives
            // min(100, 0) = 0.
            if (amount <= 0)
            {
                return;
            }
            var settlements = new SettlePurchaseReturnEventService(Database);
            // The settlement applies bills[0] to bills[1], dated and described like the reversal.
            var settlement = settlements.GetNewItem(bills[0]);
            settlement.Memo = reversal.Memo;
            settlement.DateOccurred = reversal.DateOccurred;
            var line = settlements.GetNewPurchaseEventLine();
            line.PurchaseEventId = bills[1].Id;
            line.AccountId = bills[0].AccountId;
            line.Amount.Value = amount;
            settlement.Lines.Add(line);
            settlements.InsertItem(settlement);
        }

        public override IPurchaseEvent UpdateItem(IPurchaseEvent item, out IEnumerable<IValidationResult> results)
        {
            PurchaseRules.Prepare(Database, (PurchaseEvent)item, Records);
            // Captured after Prepare and before the base update, because OnSaving, called inside
            // it, needs the stored version's posted lines.
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                // Cleared even when the update throws, so a later insert cannot reverse a stale
                // bill.
                _replaced = null;
            }
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(IPurchaseEvent businessEvent)
        {
            // Nothing is validated or stored here; the rows come from the same JournalLines that
            // Post uses.
            var purchase = (PurchaseEvent)Database.Copy(businessEvent);
            PurchaseRules.Prepare(Database, purchase, Records);
            // A historical purchase posts nothing, so it previews nothing.
            return (purchase.IsHistorical ? new List<GeneralJournalLine>() : JournalLines(purchase)).Select(l => new JournalTransaction
            {
                AccountId = l.AccountId,
                Date = purchase.DateOccurred,
                Memo = l.Memo,
                Debit = l.IsCredit ? 0 : l.Amount,
                Credit = l.IsCredit ? l.Amount : 0
            }).ToList();
        }

        /// <summary>A debit of the same lines dated today, not yet saved, its memo left to the screen.</summary>
        public IPurchaseEvent GetReversal(IPurchaseEvent businessEvent)
        {
            var reversal = (PurchaseEvent)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.Uid = Guid.NewGuid();
            // Number and payments are cleared so the reversal carries neither the original's
            // number nor what was paid on it.
            reversal.PurchaseNumber = null;
            reversal.EventId = null;
            reversal.AmountPaid = 0;
            reversal.DateOccurred = DateTime.Today;
            reversal.DueDate = DateTime.Today;
            reversal.Memo = null;
            reversal.IsReversal = true;
            reversal.ReversedId = businessEvent.Id;
            foreach (var line in reversal.Lines)
            {
                // Negating each line makes Line post it the other way: 3 units for 150 becomes -3
                // for -150.
                line.Quantity = -line.Quantity;
                line.Amount = -line.Amount;
            }
            return reversal;
        }

        public bool IsFinanciallyEditable(IPurchaseEvent businessEvent)
        {
            var settings = Database.Single<CompanySettings>();
            // Editable unless periods are locked, a lock date is set and the bill is dated
            // strictly before it; a bill dated on the lock date itself stays editable, times of
            // day being dropped on both sides.
            return !(settings.LockPeriods && settings.LockDate.HasValue && ((PurchaseEvent)businessEvent).DateOccurred.Date < settings.LockDate.Value.Date);
        }

        protected override IEnumerable<IValidationResult> Validate(IPurchaseEvent item)
        {
            var purchase = (PurchaseEvent)item;
            foreach (var result in PurchaseRules.Check(Database, purchase, Records))
            {
                yield return result;
            }
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, "DateOccurred", "The date falls in a locked period.");
            }
            // Compared trimmed and ignoring case, only against this supplier's other bills, so "
            // inv-7" and "INV-7" clash; it is a warning, not an error.
            if (!string.IsNullOrWhiteSpace(purchase.SupplierInvoiceNumber) && Records.Any(r => r.Id != purchase.Id && r.CardId == purchase.CardId &&
                    string.Equals(r.SupplierInvoiceNumber?.Trim(), purchase.SupplierInvoiceNumber.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                yield return new ValidationResult(Severity.Warning, "SupplierInvoiceIdentifier", "The supplier already has a bill with this invoice number.");
            }
            // Historical purchases post nothing, so they need no payables account.
            if (PayablesAccountId() == null && !purchase.IsHistorical)
            {
                yield return new ValidationResult(Severity.Error, "CardId", "Link an accounts payable account first.");
            }
            // A line with an amount needs an existing non-header account, and a null AccountId
            // matches none; zero-amount lines are exempt, as JournalLines skips them.
            if (purchase.Lines != null && purchase.Lines.Any(l => l.Amount != 0 && !Database.Table<Account>().Any(a => a.Id == l.AccountId && !a.IsHeader)))
            {
                yield return new ValidationResult(Severity.Error, "Lines", "Each line needs an expense or inventory account.");
            }
            // An unknown TaxCodeId counts as having no paid account.
            if (purchase.Lines != null && purchase.Lines.Any(l => l.TaxAmount != 0 && Database.Table<TaxCode>().FirstOrDefault(t => t.Id == l.TaxCodeId)?.PaidAccountId == null))
            {
                yield return new ValidationResult(Severity.Error, "Lines", "A tax code used has no account for tax paid.");
            }
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(IPurchaseEvent item)
        {
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, "DateOccurred", "A purchase in a locked period cannot be deleted.");
            }
            // Any nonzero AmountPaid blocks deletion, negative ones included.
            if (((PurchaseEvent)item).AmountPaid != 0)
            {
                yield return new ValidationResult(Severity.Error, "AmountPaid", "A purchase with payments applied cannot be deleted.", ValidationCodes.PurchaseEventUsed);
            }
        }

        protected override void OnSaving(PurchaseEvent record)
        {
            // The old version's stored postings come off first, under _replaced's own date, card
            // and number, then the new version is posted, so a bill moved to another month or
            // supplier leaves one register and enters the other.
            if (_replaced != null)
            {
                Post(_replaced, -1);
            }
            Post(record, 1);
        }

        protected override void OnDeleting(PurchaseEvent record)
        {
            // Reverses the lines kept at the last save, not lines worked out afresh.
            Post(record, -1);
        }

        private int? PayablesAccountId()
        {
            return Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.AccountsPayable)?.AccountId;
        }

        private List<GeneralJournalLine> JournalLines(PurchaseEvent purchase)
        {
            var lines = new List<GeneralJournalLine>();
            var payables = PayablesAccountId();
            // Without a payables account the credit side is left out; Validate stops that on save,
            // but PreviewEvent still shows such a bill's debit side alone.
            if (payables != null)
            {
                lines.Add(Line(payables.Value, purchase.TotalAmount, true, purchase.Memo));
            }
            var taxCodes = Database.Table<TaxCode>();
            var receipt = Database.Table<ReceiveItemEvent>().FirstOrDefault(r => r.Id == purchase.ReceiveItemEventId);
            var variations = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.PurchaseVariations)?.AccountId;
            foreach (var line in purchase.Lines.Where(l => l.Amount != 0 && l.AccountId != null))
            {
                // Tax-inclusive amounts drop their tax: 110 with 10 tax nets 100, while a
                // tax-exclusive 100 stays 100.
                var net = purchase.IsTaxInclusive ? line.Amount - line.TaxAmount : line.Amount;
                // What the order's receipt took in was debited then; here it clears the account the receipt credited,
                // and what the bill's price makes of the units received differs by a variation.
                var share = purchase.ClearingAccountId == null ? 0 : ReceiveItemEventService.Share(net, line.Received, Math.Abs(line.Quantity));
                // Without a clearing account both share and cleared are 0; with one but no
                // receipt, cleared equals share, so no variation arises.
                var cleared = purchase.ClearingAccountId == null || receipt == null ? share : Taken(receipt, line);
                var variation = variations ?? line.AccountId.Value;
                // The debits below always add up to net. E.g. net 120, share 120, cleared 100:
                // with a variations account linked, own is 0, the variations account gets 20 and
                // the clearing account 100; with none linked, own is 20 on the line's account.
                var own = net - share + (variation == line.AccountId ? share - cleared : 0);
                if (own != 0)
                {
                    lines.Add(Line(line.AccountId.Value, own, false, line.Description ?? purchase.Memo));
                }
                if (variation != line.AccountId && share != cleared)
                {
                    lines.Add(Line(variation, share - cleared, false, line.Description ?? purchase.Memo));
                }
                // cleared is nonzero only when ClearingAccountId is set, so its Value cannot be
                // null here.
                if (cleared != 0)
                {
                    lines.Add(Line(purchase.ClearingAccountId.Value, cleared, false, line.Description ?? purchase.Memo));
                }
                var paid = taxCodes.FirstOrDefault(t => t.Id == line.TaxCodeId)?.PaidAccountId;
                // Tax whose code has no paid account is not posted; Validate reports that case.
                if (line.TaxAmount != 0 && paid != null)
                {
                    lines.Add(Line(paid.Value, line.TaxAmount, false, purchase.Memo));
                }
            }
            return lines;
        }

        /// <summary>What the receipt took in for the line of the order the bill is made from: the freight, or the value of its units received.</summary>
        private static decimal Taken(ReceiveItemEvent receipt, PurchaseLine line)
        {
            if (line.LineType == EnterPurchasesLineTypes.Freight)
            {
                // The receipt's whole freight counts once any of the freight line was received,
                // none otherwise.
                return line.Received == 0 ? 0 : receipt.Freight;
            }
            // Receipt lines are matched through their order item line Id equal to this line's Id;
            // no match sums to 0.
            return receipt.Lines.Where(l => l.PurchaseOrderItemLineId == line.Id).Sum(l => l.Amount.Value);
        }

        /// <summary>
        /// E.g. Line(a, -30, true) is a debit of 30 and Line(a, 30, true) a credit of 30.
        /// </summary>
        private static GeneralJournalLine Line(int accountId, decimal amount, bool isCredit, string memo)
        {
            // A negative amount (a debit from the supplier) posts the other way.
            return new GeneralJournalLine { AccountId = accountId, Amount = Math.Abs(amount), IsCredit = amount < 0 ? !isCredit : isCredit, Memo = memo };
        }

        private void Post(PurchaseEvent purchase, int sign)
        {
            if (purchase.IsHistorical)
            {
                return;
            }
            // Only posting works the lines out afresh; a reversal uses the PostedLines stored at
            // the last save, so later changes to linked accounts or tax codes don't alter what
            // comes off.
            if (sign > 0)
            {
                purchase.PostedLines = JournalLines(purchase);
            }
            JournalRules.Post(Database, purchase.PostedLines, sign, purchase.DateOccurred);
            if (purchase.CardId != null)
            {
                var registers = Database.Table<CardRegister>();
                var month = (MonthsOfYear)purchase.DateOccurred.Month;
                // One register row per card, year and month, added on first use.
                var register = registers.FirstOrDefault(r => r.CardId == purchase.CardId && r.Year == purchase.DateOccurred.Year && r.Month == month);
                if (register == null)
                {
                    register = new CardRegister { Id = Database.NextId<CardRegister>(), CardId = purchase.CardId.Value, Year = purchase.DateOccurred.Year, Month = month };
                    registers.Add(register);
                }
                // A reversal subtracts what the post added, e.g. 500 then -500, leaving the row in
                // place at its earlier amount.
                register.Amount += sign * purchase.TotalAmount;
            }
            var movements = Database.Table<ItemMovement>();
            if (sign < 0)
            {
                // Reversal removes every movement carrying this bill's reference and stops, rather
                // than working through the lines again; the old version's number finds the old
                // movements.
                foreach (var movement in movements.Where(m => m.Reference == "PURCHASE " + purchase.PurchaseNumber).ToList())
                {
                    movements.Remove(movement);
                }
                return;
            }
            // Units received on the order the bill is made from are in stock already.
            foreach (var line in purchase.Lines.Where(l => l.ItemId != null && l.Quantity != 0 && l.Quantity != l.Received))
            {
                // Only units not yet received come in, valued at their part of the net: 10 units
                // with 4 received and net 250 gives 6 units worth 150. Quantity is never 0 here,
                // so the division cannot be by zero, and each Id is the current maximum plus one.
                movements.Add(new ItemMovement
                {
                    Id = movements.Count == 0 ? 1 : movements.Max(m => m.Id) + 1,
                    ItemId = line.ItemId.Value,
                    Date = purchase.DateOccurred,
                    Reference = "PURCHASE " + purchase.PurchaseNumber,
                    Memo = line.Description ?? purchase.Memo,
                    Quantity = (double)(line.Quantity - line.Received),
                    Amount = Math.Round((purchase.IsTaxInclusive ? line.Amount - line.TaxAmount : line.Amount) * (line.Quantity - line.Received) / line.Quantity, 2)
                });
            }
        }
    }
}
