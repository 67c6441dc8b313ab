/*
 * Invoices are built, checked, saved and deleted here, and each save or deletion moves the
 * journal, the customer's register and stock. Inserts and updates run SaleRules.Prepare before
 * handing the sale to the base store. On a save, OnSaving first takes off the stored version that
 * UpdateItem recorded in _replaced, then posts the new one through Post, which fills PostedLines
 * from JournalLines. A saved reversal is then settled against the sale it reverses through
 * SettleSaleReturnEventService. PreviewEvent runs the same JournalLines on a prepared copy and
 * saves nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Invoices. Saving one numbers it, works out its totals and posts it: the total is debited to
    /// the linked receivables account, each line's amount before tax is credited to its income
    /// account and the tax to its tax code's collected account. The sale is added to the
    /// customer's monthly register and items sold leave stock at their average cost. The lines
    /// posted are kept on the invoice, so a change or a deletion takes exactly them off first.
    /// </summary>
    public class SaleEventService : StoreService<ISaleEvent, SaleEvent>, IIntSaleEventService
    {
        /// <summary>
        /// The stored version of the sale being updated. UpdateItem sets it and OnSaving reads it,
        /// so that version's posted lines and stock movements come off before the new ones go on.
        /// It is null whenever no update is under way.
        /// </summary>
        private SaleEvent _replaced;

        public SaleEventService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>
        /// A blank invoice dated and due today, with a fresh Uid; its number is left empty.
        /// </summary>
        public override ISaleEvent GetNewItem()
        {
            return new SaleEvent { DateOccurred = DateTime.Today, DueDate = DateTime.Today, Uid = Guid.NewGuid() };
        }

        public ISaleEventLine GetNewLine()
        {
            return new SaleLine();
        }

        /// <summary>A new sale for a finance charge, its amounts including tax.</summary>
        public ISaleEventFreightLine GetNewFreightLine()
        {
            return SaleRules.NewLine(Database, EnterSalesLineTypes.Freight);
        }

        /// <summary>
        /// Reads the next number from the sales invoice sequence, whereas GetNextMiscEventId works
        /// its number out from the invoices held in Records.
        /// </summary>
        public string GetNextEventId()
        {
            return SaleRules.NextNumber(Database, IdentifierSequenceEventType.SalesInvoice);
        }

        public string GetNextMiscEventId()
        {
            return SaleRules.NextMiscNumber(Records);
        }

        /// <summary>
        /// Sets the action on every listed invoice and saves the database straight away, outside
        /// the insert and update path.
        /// </summary>
        public void UpdateDocumentAction(IEnumerable<int> ids, DocumentAction documentAction)
        {
            SaleRules.SetDocumentAction(Records, ids, documentAction);
            Database.Save();
        }

        /// <summary>
        /// A blank invoice whose line amounts include tax, so JournalLines credits income with each
        /// amount less its tax.
        /// </summary>
        public ISaleEvent GetNewFinanceCharge()
        {
            var sale = (SaleEvent)GetNewItem();
            sale.IsTaxInclusive = true;
            return sale;
        }

        /// <summary>A credit to the sale's customer for the discount given, taken to the discounts given account.</summary>
        public ISaleEvent GetNewDiscount(ISaleEvent sale, decimal discount)
        {
            // The argument must be a Sale or the cast throws; the order overload passes its order
            // in the same way.
            return NewDiscount((Sale)sale, discount);
        }

        public ISaleEvent GetNewDiscount(ISaleOrder order, decimal discount)
        {
            return NewDiscount((Sale)order, discount);
        }

        /// <summary>
        /// Builds a tax-inclusive invoice for the source's customer with one line of minus the
        /// discount. For example, a discount of 25 gives a line of -25, which Line posts as a debit
        /// of 25 to the discount account. If no discount-given default exists, the line's AccountId
        /// is null, and Validate refuses the line while its amount is nonzero.
        /// </summary>
        private ISaleEvent NewDiscount(Sale source, decimal discount)
        {
            var sale = (SaleEvent)GetNewFinanceCharge();
            sale.CardId = source.CardId;
            // This is null when no receivables default is linked; Validate then blocks saving
            // unless the sale is historical.
            sale.AccountId = ReceivablesAccountId();
            sale.Lines.Add(new SaleLine { Description = "Discount", Amount = -discount, AccountId = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.DiscountGiven)?.AccountId });
            return sale;
        }

        public override ISaleEvent InsertItem(ISaleEvent item, out IEnumerable<IValidationResult> results)
        {
            // Prepare runs before EventId is copied, so EventId takes whatever InvoiceNumber
            // Prepare leaves.
            SaleRules.Prepare(Database, (SaleEvent)item, Records);
            PropertyObject screen;
            // A screen number passed in the item's properties is kept on the sale as
            // CreatedByScreen.
            if (item.Properties.TryGetValue(EventPropertyKeys.CreatedByScreen, out screen))
            {
                ((SaleEvent)item).CreatedByScreen = Convert.ToInt32(screen.Value);
            }
            ((SaleEvent)item).EventId = ((SaleEvent)item).InvoiceNumber;
            // The reversal must be saved first, because ApplyReversal looks it up by the Id this
            // insert gives it and reads its balance due.
            var saved = base.InsertItem(item, out results);
            // A ReversedId, as GetReversal sets, makes the new sale settle against the one it
            // reverses.
            if (((SaleEvent)item).ReversedId.HasValue)
            {
                ApplyReversal(saved.Id, ((SaleEvent)item).ReversedId.Value);
            }
            return saved;
        }

        /// <summary>A reversal and the sale it reverses are settled against each other, up to what is still owed, so both are closed: the reversal's credit applied to the sale, or a credit reversed applied to its reversal.</summary>
        private void ApplyReversal(int reversalId, int reversedId)
        {
            // Both sales must already be stored, or First throws.
            var reversal = Records.First(s => s.Id == reversalId);
            // Sorting by balance due puts the sale owing less first, which is the credit side. For
            // example, a sale owing 110 and its reversal at -110 give sales[0] as the reversal and
            // sales[1] as the sale.
            var sales = new[] { reversal, Records.First(s => s.Id == reversedId) }.OrderBy(s => s.BalanceDue).ToList();
            // The amount settled is the smaller of the open credit and the balance still owed. In
            // the example, Min(110, 110) is 110; if 30 had already been paid on the sale, Min(110,
            // 80) is 80.
            var amount = Math.Min(-sales[0].BalanceDue, sales[1].BalanceDue);
            // Zero or less means one side is already settled or neither side holds a credit, so
            // nothing is applied.
            if (amount <= 0)
            {
                return;
            }
            // The settlement is raised on sales[0], the credit, with one line paying sales[1] from
            // the credit's own account, and it takes the reversal's memo and date.
            var settlements = new SettleSaleReturnEventService(Database);
            var settlement = settlements.GetNewItem(sales[0]);
            settlement.Memo = reversal.Memo;
            settlement.DateOccurred = reversal.DateOccurred;
            var line = settlements.GetNewSaleEventLine();
            line.SaleEventId = sales[1].Id;
            line.AccountId = sales[0].AccountId;
            line.Amount.Value = amount;
            settlement.Lines.Add(line);
            settlements.InsertItem(settlement);
        }

        public override ISaleEvent UpdateItem(ISaleEvent item, out IEnumerable<IValidationResult> results)
        {
            SaleRules.Prepare(Database, (SaleEvent)item, Records);
            // Captures the stored version before the base update replaces it; OnSaving reverses
            // that version's postings.
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                // Cleared even when the update throws, so no later save finds a stale record to
                // undo.
                _replaced = null;
            }
        }

        public IEnumerable<ISaleEvent> GetMultipleItemsById(IEnumerable<int> ids)
        {
            // Ids with no matching invoice are skipped, and each match goes through Database.Copy
            // before it is returned.
            return Records.Where(r => ids.Contains(r.Id)).Select(Database.Copy).ToList();
        }

        public IInvoicePaymentSchedule GetNewPaymentSchedule()
        {
            return new InvoicePaymentSchedule { ScheduleStatus = InvoicePaymentScheduleStatus.Open };
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(ISaleEvent businessEvent)
        {
            // Prepare works on what Database.Copy returns rather than on the caller's object, and
            // nothing is saved. Each journal line becomes a transaction whose amount sits in Debit
            // or Credit according to IsCredit, with the other side zero.
            var sale = (SaleEvent)Database.Copy(businessEvent);
            SaleRules.Prepare(Database, sale, Records);
            // A historical sale posts nothing, so it previews nothing.
            return (sale.IsHistorical ? new List<GeneralJournalLine>() : JournalLines(sale)).Select(l => new JournalTransaction
            {
                AccountId = l.AccountId,
                Date = sale.DateOccurred,
                Memo = l.Memo,
                Debit = l.IsCredit ? 0 : l.Amount,
                Credit = l.IsCredit ? l.Amount : 0
            }).ToList();
        }

        /// <summary>A return of the same lines dated today, not yet saved.</summary>
        public ISaleEvent GetReversal(ISaleEvent businessEvent)
        {
            // Id, Uid, numbers and payments are cleared, so saving the reversal inserts a new sale
            // instead of updating the original.
            var reversal = (SaleEvent)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.Uid = Guid.NewGuid();
            reversal.InvoiceNumber = null;
            reversal.EventId = null;
            reversal.AmountPaid = 0;
            reversal.DateOccurred = DateTime.Today;
            reversal.DueDate = DateTime.Today;
            reversal.Memo = "Reversal: " + businessEvent.EventId;
            // ReversedId makes InsertItem settle the reversal against this sale once both are
            // saved.
            reversal.ReversedId = businessEvent.Id;
            foreach (var line in reversal.Lines)
            {
                // Negating quantity and amount flips every posting. Line turns each negative
                // amount to the opposite side, and Post adds the stock back at the item's average
                // cost at that moment.
                line.Quantity = -line.Quantity;
                line.Amount = -line.Amount;
            }
            return reversal;
        }

        public bool IsFinanciallyEditable(ISaleEvent businessEvent)
        {
            var settings = Database.Single<CompanySettings>();
            // A sale is locked only when locking is on, a lock date is set and the sale's date
            // falls strictly before it, with times ignored. For example, with a lock date of 1
            // July, a sale on 30 June is locked and one on 1 July is not.
            return !(settings.LockPeriods && settings.LockDate.HasValue && businessEvent.DateOccurred.Date < settings.LockDate.Value.Date);
        }

        protected override IEnumerable<IValidationResult> Validate(ISaleEvent item)
        {
            var sale = (SaleEvent)item;
            // Results are yielded lazily, so the checks run only as the caller enumerates them,
            // and SaleRules' checks come first.
            foreach (var result in SaleRules.Check(Database, sale, Records))
            {
                yield return result;
            }
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(ISaleEvent.DateOccurred), "The date falls in a locked period.");
            }
            if (ReceivablesAccountId() == null && !sale.IsHistorical)
            {
                yield return new ValidationResult(Severity.Error, "CardId", "Link an accounts receivable account first.");
            }
            // A line with a nonzero amount needs an existing non-header account; a null AccountId
            // never matches, so it fails too. Zero-amount lines are exempt, as JournalLines skips
            // them.
            if (sale.Lines != null && sale.Lines.Any(l => l.Amount != 0 && !Database.Table<Account>().Any(a => a.Id == l.AccountId && !a.IsHeader)))
            {
                yield return new ValidationResult(Severity.Error, "Lines", "Each line needs an income account.");
            }
            // Only lines carrying tax need a collected account on their tax code, and a tax code
            // that can't be found counts as having none.
            if (sale.Lines != null && sale.Lines.Any(l => l.TaxAmount != 0 && Database.Table<TaxCode>().FirstOrDefault(t => t.Id == l.TaxCodeId)?.CollectedAccountId == null))
            {
                yield return new ValidationResult(Severity.Error, "Lines", "A tax code used has no account for tax collected.");
            }
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(ISaleEvent item)
        {
            // These deletion checks are yielded lazily, like those in Validate.
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(ISaleEvent.DateOccurred), "A sale in a locked period cannot be deleted.");
            }
            // Any applied payment, positive or negative, blocks deletion.
            if (((SaleEvent)item).AmountPaid != 0)
            {
                yield return new ValidationResult(Severity.Error, "AmountPaid", "A sale with payments applied cannot be deleted.");
            }
        }

        protected override void OnSaving(SaleEvent record)
        {
            // The old posting must come off before the new one goes on. Post with -1 deletes stock
            // movements by invoice number, so if it ran after the new movements were added under
            // the same number, it would delete those as well.
            if (_replaced != null)
            {
                Post(_replaced, -1);
            }
            Post(record, 1);
            SaleRules.MoveNumberOn(Database, record);
        }

        protected override void OnDeleting(SaleEvent record)
        {
            // Uses the PostedLines kept from the last save, so exactly what was posted is reversed
            // even if accounts or tax codes have changed since.
            Post(record, -1);
        }

        private int? ReceivablesAccountId()
        {
            return Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.AccountsReceivable)?.AccountId;
        }

        private List<GeneralJournalLine> JournalLines(SaleEvent sale)
        {
            var lines = new List<GeneralJournalLine>();
            var receivables = ReceivablesAccountId();
            if (receivables != null)
            {
                // The receivables line is left out when no receivables account is linked.
                lines.Add(Line(receivables.Value, sale.TotalAmount, false, sale.Memo));
            }
            var taxCodes = Database.Table<TaxCode>();
            // Lines with a zero amount or no account post nothing.
            foreach (var line in sale.Lines.Where(l => l.Amount != 0 && l.AccountId != null))
            {
                // Only tax-inclusive amounts have the tax taken off. For example, inclusive 110
                // with tax 10 gives a net of 100; exclusive 100 with tax 10 gives a net of 100,
                // with the 10 credited separately.
                var net = sale.IsTaxInclusive ? line.Amount - line.TaxAmount : line.Amount;
                lines.Add(Line(line.AccountId.Value, net, true, line.Description ?? sale.Memo));
                var collected = taxCodes.FirstOrDefault(t => t.Id == line.TaxCodeId)?.CollectedAccountId;
                // Tax on a code with no collected account posts nothing here; Validate stops such
                // a sale before it is saved.
                if (line.TaxAmount != 0 && collected != null)
                {
                    lines.Add(Line(collected.Value, line.TaxAmount, true, sale.Memo));
                }
            }
            return lines;
        }

        /// <summary>
        /// For example, Line(a, -50, true, m) gives a debit of 50 and Line(a, 50, true, m) a credit
        /// of 50, so the stored Amount is never negative.
        /// </summary>
        private static GeneralJournalLine Line(int accountId, decimal amount, bool isCredit, string memo)
        {
            // A negative amount (a return) posts the other way.
            return new GeneralJournalLine { AccountId = accountId, Amount = Math.Abs(amount), IsCredit = amount < 0 ? !isCredit : isCredit, Memo = memo };
        }

        private void Post(SaleEvent sale, int sign)
        {
            // A historical sale touches neither the journal, the customer register nor stock.
            if (sale.IsHistorical)
            {
                return;
            }
            // Only posting recomputes the lines and keeps them on the sale; undoing with -1 reuses
            // the kept lines unchanged.
            if (sign > 0)
            {
                sale.PostedLines = JournalLines(sale);
            }
            JournalRules.Post(Database, sale.PostedLines, sign, sale.DateOccurred);
            if (sale.CardId != null)
            {
                var registers = Database.Table<CardRegister>();
                // The register is keyed by customer, year and calendar month of the sale date,
                // with the month number cast to MonthsOfYear.
                var month = (MonthsOfYear)sale.DateOccurred.Month;
                var register = registers.FirstOrDefault(r => r.CardId == sale.CardId && r.Year == sale.DateOccurred.Year && r.Month == month);
                if (register == null)
                {
                    // A missing month is created with the next id and added to the table before
                    // the amount is applied.
                    register = new CardRegister { Id = Database.NextId<CardRegister>(), CardId = sale.CardId.Value, Year = sale.DateOccurred.Year, Month = month };
                    registers.Add(register);
                }
                // For example, a sale of 500 adds 500, and deleting it later takes 500 off the
                // same month's register.
                register.Amount += sign * sale.TotalAmount;
            }
            var movements = Database.Table<ItemMovement>();
            // An undo removes every movement referenced by this invoice number and returns before
            // any are added. It relies on the number being the one the movements were recorded
            // under.
            if (sign < 0)
            {
                var reference = sale.InvoiceNumber;
                foreach (var movement in movements.Where(m => m.Reference == "SALE " + reference).ToList())
                {
                    movements.Remove(movement);
                }
                return;
            }
            // Only item lines with a nonzero quantity move stock.
            foreach (var line in sale.Lines.Where(l => l.ItemId != null && l.Quantity != 0))
            {
                // Movements are re-read for each line, so a later line for the same item sees the
                // movement just added for an earlier one.
                var itemMovements = movements.Where(m => m.ItemId == line.ItemId).ToList();
                var onHand = itemMovements.Sum(m => m.Quantity);
                // Average cost is the item's total movement value divided by the quantity on hand,
                // or zero when nothing is on hand. For example, movements of 10 for 100 and 5 for
                // 65 give 15 on hand at 11.00, so selling 3 records -3 valued at -33.00. New ids
                // are one past the highest, or 1 for an empty table.
                var averageCost = onHand > 0 ? itemMovements.Sum(m => m.Amount) / (decimal)onHand : 0;
                movements.Add(new ItemMovement
                {
                    Id = movements.Count == 0 ? 1 : movements.Max(m => m.Id) + 1,
                    ItemId = line.ItemId.Value,
                    Date = sale.DateOccurred,
                    Reference = "SALE " + sale.InvoiceNumber,
                    Memo = line.Description ?? sale.Memo,
                    Quantity = -(double)line.Quantity,
                    Amount = -Math.Round(averageCost * line.Quantity, 2)
                });
            }
        }
    }
}
