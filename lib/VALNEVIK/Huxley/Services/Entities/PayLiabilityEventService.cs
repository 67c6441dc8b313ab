/*
 * Records payments of payroll liabilities and keeps them from paying what a pay accrued more than
 * once. GetUnpaidLiabilities lists each recorded pay's liability lines not yet claimed, and Paid
 * supplies the claimed pay and category pairs. The Fill helpers turn those rows into payment lines
 * that carry the pays' ids and the summed amount. On save, Postings turns a payment into debits to
 * payable accounts and a credit to the account paid from, and JournalRules.Post applies them. A
 * change first takes off the stored version's postings, using the record UpdateItem holds in
 * _replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.PayrollAU;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Payments of payroll liabilities, numbered with the next cheque number of the account paid from
    /// (PL000001 and on while it has none): each line pays what a category accrued on recorded pays
    /// (for superannuation, one employee's), debiting the category's payable account, and the total is
    /// credited to the account paid from. What a pay accrued can be paid once only: the liabilities
    /// listed are those of recorded pays that no payment has paid yet.
    /// </summary>
    public class PayLiabilityEventService : StoreService<IPayLiabilityEvent, PayLiability>, IIntPayLiabilityEventService
    {
        private const string Prefix = "PL";
        /// <summary>
        /// The stored version of the payment being changed; it is set only while UpdateItem runs,
        /// so OnSaving reverses old postings for a change and never for an insert.
        /// </summary>
        private PayLiability _replaced;

        public PayLiabilityEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IPayLiabilityEvent GetNewItem()
        {
            return new PayLiability { DateOccurred = DateTime.Today };
        }

        /// <summary>The next cheque number of the account, shared with pays, pay bills, spend money and refunds; the next PL number when it has none.</summary>
        public string GetNextEventId(int accountId)
        {
            // Falls back to a PL number when the shared cheque lookup returns null for the
            // account.
            return EmployeePaymentEventService.NextCheque(Database, accountId) ?? GetNextReversalEventId();
        }

        public string GetNextReversalEventId()
        {
            return CashEventRules.NextNumber(Prefix, Records.Select(r => r.EventId));
        }

        public IPayLiabilityEventLineBase GetNewDeductionLine(ICollection<IEmployeePaymentEvent> employeePayments, int payrollCategoryId)
        {
            return Fill(new PayLiabilityDeductionLine(), employeePayments, payrollCategoryId, null);
        }

        public IPayLiabilityEventLineBase GetNewExpenseLine(ICollection<IEmployeePaymentEvent> employeePayments, int payrollCategoryId)
        {
            return Fill(new PayLiabilityExpenseLine(), employeePayments, payrollCategoryId, null);
        }

        public IPayLiabilityEventLineBase GetNewTaxLine(ICollection<IEmployeePaymentEvent> employeePayments, int payrollCategoryId)
        {
            return Fill(new PayLiabilityTaxLine(), employeePayments, payrollCategoryId, null);
        }

        public IPayLiabilityEventLineBase GetNewSuperannuationDeductionAfterTaxLine(IEnumerable<IEmployeePaymentEvent> employeePayments, int payrollCategoryId, int cardId)
        {
            // The three superannuation builders differ only by name: each passes the card id so
            // that only that employee's pays are summed.
            return Fill(new PayLiabilitySuperannuationLine { CardId = cardId }, employeePayments, payrollCategoryId, cardId);
        }

        public IPayLiabilityEventLineBase GetNewSuperannuationDeductionBeforeTaxLine(IEnumerable<IEmployeePaymentEvent> employeePayments, int payrollCategoryId, int cardId)
        {
            return Fill(new PayLiabilitySuperannuationLine { CardId = cardId }, employeePayments, payrollCategoryId, cardId);
        }

        public IPayLiabilityEventLineBase GetNewSuperannuationExpenseLine(IEnumerable<IEmployeePaymentEvent> employeePayments, int payrollCategoryId, int cardId)
        {
            return Fill(new PayLiabilitySuperannuationLine { CardId = cardId }, employeePayments, payrollCategoryId, cardId);
        }

        /// <summary>The liabilities recorded pays accrued that no payment has paid yet, one row for each pay and category.</summary>
        public List<PayLiabilitySummary> GetUnpaidLiabilities()
        {
            var rows = new List<PayLiabilitySummary>();
            // 0 is the id a new, unsaved payment carries, so every stored payment's claims count
            // here.
            var paid = Paid(0);
            foreach (var payment in Database.Table<EmployeePaymentEvent>())
            {
                // Tuple equality compares values, so Contains matches a pay and category pair
                // built anew. Lines whose category type Kind maps to null are not liabilities and
                // are skipped, as are zero amounts.
                foreach (var line in payment.Lines.Where(l => l.Amount != 0 && Kind(l.Type).HasValue && !paid.Contains(Tuple.Create(payment.Id, l.PayrollCategoryId))))
                {
                    rows.Add(new PayLiabilitySummary
                    {
                        Id = payment.Id,
                        PayrollCategoryId = line.PayrollCategoryId,
                        PayrollCategoryName = Database.FindById<PayrollCategory>(line.PayrollCategoryId)?.Name,
                        EmployeeName = Database.FindById<Card>(payment.EmployeeId)?.Name,
                        Amount = line.Amount,
                        CardId = payment.EmployeeId,
                        LiabilityType = Kind(line.Type).Value,
                        SuperannuationType = line.Type == PayrollCategoryType.SuperannuationDeductionBeforeTax ? SuperannuationType.DeductionBeforeTax : line.Type == PayrollCategoryType.SuperannuationDeductionAfterTax ? SuperannuationType.DeductionAfterTax : SuperannuationType.Expense,
                        DateOccurred = payment.PaymentDate,
                        Checked = true,
                    });
                }
            }
            return rows;
        }

        public override IPayLiabilityEvent InsertItem(IPayLiabilityEvent item, out IEnumerable<IValidationResult> results)
        {
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                // With no account there is no cheque run, so the payment gets the next PL number.
                item.EventId = item.AccountId.HasValue ? GetNextEventId(item.AccountId.Value) : GetNextReversalEventId();
            }
            return base.InsertItem(item, out results);
        }

        public override IPayLiabilityEvent UpdateItem(IPayLiabilityEvent item, out IEnumerable<IValidationResult> results)
        {
            // Captured before the base update so OnSaving can post the old version with sign -1 at
            // its own date.
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                // Cleared even when the update throws, so a later insert does not reverse a stale
                // record.
                _replaced = null;
            }
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(IPayLiabilityEvent businessEvent)
        {
            return CashEventRules.Preview(Postings(businessEvent), businessEvent.DateOccurred, businessEvent.Memo, "PL");
        }

        /// <summary>A new, unsaved payment that undoes the given one: the same lines with the amounts negated, so the liabilities are unpaid again.</summary>
        public IPayLiabilityEvent GetReversal(IPayLiabilityEvent businessEvent)
        {
            var reversal = (PayLiability)Database.Copy((PayLiability)businessEvent);
            reversal.Id = 0;
            // A null number lets InsertItem give the reversal a fresh one.
            reversal.EventId = null;
            reversal.DateOccurred = DateTime.Today;
            foreach (PayLiabilityLine line in reversal.Lines)
            {
                // Negative lines make Paid remove these pays' claims, so their liabilities are
                // listed as unpaid again.
                line.Amount = -line.Amount;
            }
            return reversal;
        }

        public bool IsFinanciallyEditable(IPayLiabilityEvent businessEvent)
        {
            return CashEventRules.IsFinanciallyEditable(Database, businessEvent.DateOccurred);
        }

        /// <summary>A payment needs an account to pay from and a line; a pay's liability cannot be paid twice.</summary>
        protected override IEnumerable<IValidationResult> Validate(IPayLiabilityEvent item)
        {
            if (!CashEventRules.IsFinanciallyEditable(Database, item.DateOccurred))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.DateOccurred), "The date falls in a locked period.");
            }
            if (!Database.Table<Account>().Any(a => a.Id == item.AccountId && !a.IsHeader))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.AccountId), "An account is required.");
            }
            if (!item.Lines.Any())
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Lines), "Choose the liabilities to pay.");
            }
            // Excluding this payment's own id keeps an edit from reporting its own lines as paying
            // twice.
            var paidElsewhere = Paid(item.Id);
            // Only positive lines claim pays; a reversal's negative lines are never flagged.
            foreach (var line in item.Lines.Where(l => l.Amount > 0 && l.EmployeePaymentEventIds.Any(id => paidElsewhere.Contains(Tuple.Create(id, l.PayrollCategoryId)))))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Lines), string.Format("The {0} liability of these pays has been paid already.", Database.FindById<PayrollCategory>(line.PayrollCategoryId)?.Name));
            }
            // Postings uses account 0 when a category has no payable account, and the posting's
            // memo carries the category name for the message.
            foreach (var posting in Postings(item).Where(p => p.AccountId == 0))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Lines), string.Format("The payroll category {0} has no payable account.", posting.Memo));
            }
        }

        protected override void OnSaving(PayLiability record)
        {
            if (_replaced != null)
            {
                // For example, moving a payment from March to April takes its activity off March's
                // registers and adds the new amounts to April's.
                JournalRules.Post(Database, Postings(_replaced), -1, _replaced.DateOccurred);
            }
            JournalRules.Post(Database, Postings(record), 1, record.DateOccurred);
        }

        protected override void OnDeleting(PayLiability record)
        {
            JournalRules.Post(Database, Postings(record), -1, record.DateOccurred);
        }

        /// <summary>Each line debited to its category's payable account; the total credited to the account paid from.</summary>
        private IList<IGeneralAccountingEventLine> Postings(IPayLiabilityEvent payment)
        {
            var postings = payment.Lines.Select(l =>
            {
                var category = Database.FindById<PayrollCategory>(l.PayrollCategoryId);
                // A missing category is looked up as a Deduction type. For example, lines of 300
                // tax and 200 superannuation debit 300 and 200 to their payable accounts, and 500
                // is credited to the account paid from.
                return (IGeneralAccountingEventLine)new PayrollPosting { AccountId = PayrollAccounts.Payable(Database, category, category?.Type ?? PayrollCategoryType.Deduction) ?? 0, Amount = l.Amount, IsCredit = false, Memo = category?.Name, PayrollCategoryId = l.PayrollCategoryId };
            }).ToList();
            postings.Add(new GeneralJournalLine { AccountId = payment.AccountId ?? 0, Amount = payment.Lines.Sum(l => l.Amount), IsCredit = true, Memo = payment.Memo });
            // Zero amounts are dropped, so lines that cancel out post nothing.
            return postings.Where(p => p.Amount != 0).ToList();
        }

        /// <summary>Each pay and category paid by the payments other than the one given (paid by a payment and not undone by a reversal), and each whose superannuation a superannuation payment has paid.</summary>
        private List<Tuple<int, int>> Paid(int exceptId)
        {
            var paid = new List<Tuple<int, int>>();
            // Sorting by amount descending handles every payment before its reversal. For example,
            // pay 7 in category 3 paid 500 and reversed with -500 gives Add then Remove, and (7,
            // 3) is unpaid again. List.Remove drops one match only, so with two payments and one
            // reversal the pair stays paid.
            foreach (var line in Records.Where(r => r.Id != exceptId).SelectMany(r => r.Lines).OrderByDescending(l => l.Amount))
            {
                foreach (var id in line.EmployeePaymentEventIds)
                {
                    if (line.Amount >= 0)
                    {
                        paid.Add(Tuple.Create(id, line.PayrollCategoryId));
                    }
                    else
                    {
                        paid.Remove(Tuple.Create(id, line.PayrollCategoryId));
                    }
                }
            }
            // These are added after the loop, so no reversal here can remove them.
            paid.AddRange(new PaySuperannuationEventService(Database).GetPaidPayCategories());
            return paid;
        }

        /// <summary>What the given pays accrued of the category (for an employee, when given) and is not paid yet.</summary>
        private PayLiabilityLine Fill(PayLiabilityLine line, IEnumerable<IEmployeePaymentEvent> employeePayments, int payrollCategoryId, int? cardId)
        {
            // Rows are limited to the category and, for superannuation, to one employee's card.
            var unpaid = GetUnpaidLiabilities().Where(r => r.PayrollCategoryId == payrollCategoryId && (cardId == null || r.CardId == cardId)).ToList();
            foreach (var payment in employeePayments.Where(p => unpaid.Any(r => r.Id == p.Id)))
            {
                line.EmployeePaymentEventIds.Add(payment.Id);
                // For example, pays 7 and 9 with unpaid rows of 120 and 80 in the category give
                // ids [7, 9] and an amount of 200 added to the line. A given pay with no unpaid
                // row is left out.
                line.Amount += unpaid.Where(r => r.Id == payment.Id).Sum(r => r.Amount);
            }
            line.PayrollCategoryId = payrollCategoryId;
            return line;
        }

        private static PayLiabilityType? Kind(PayrollCategoryType type)
        {
            switch (type)
            {
                case PayrollCategoryType.Tax: return PayLiabilityType.Tax;
                case PayrollCategoryType.Deduction: return PayLiabilityType.Deduction;
                case PayrollCategoryType.Expense: return PayLiabilityType.Expense;
                case PayrollCategoryType.Superannuation:
                case PayrollCategoryType.SuperannuationDeductionBeforeTax:
                case PayrollCategoryType.SuperannuationDeductionAfterTax: return PayLiabilityType.Superannuation;
                // Any other category type yields null, which marks the line as no liability.
                default: return null;
            }
        }
    }
}
