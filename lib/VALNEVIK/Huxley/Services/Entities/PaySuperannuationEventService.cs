/*
 * Records superannuation payments against the super lines of recorded pays and posts each payment
 * to the journal. GetUnpaidSuperannuation walks every pay line and skips those already paid,
 * either by a saved payment (PaidLineIds) or by a pay liability (PaidByLiabilities); a payment can
 * only be saved when Validate finds none of its positive lines already paid. UpdateItem keeps the
 * stored record in _replaced while the base update runs, so OnSaving can post the old record's
 * journal negated before posting the new one. Deleting posts the record's journal negated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.PayrollAU;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Payments of superannuation, numbered PS000001 and on: each line pays what a line of a
    /// recorded pay accrued for the employee's super fund, debited to the account it is owed in,
    /// and the total is credited to the account paid from. A pay line's superannuation is paid
    /// once (here or as a pay liability); a reversal (negative lines) makes it unpaid again.
    /// A pay's line is known by its pay and its place on the pay: the pay's id times 1000 plus
    /// its place counted from 1.
    /// </summary>
    public class PaySuperannuationEventService : StoreService<IPaySuperannuationEvent, PaySuperannuationEvent>, IIntPaySuperannuationEventService
    {
        private const string Prefix = "PS";
        /// <summary>
        /// The stored record an update is replacing. It is set only while base.UpdateItem runs and
        /// is null otherwise, so a save during an insert posts only the new payment.
        /// </summary>
        private PaySuperannuationEvent _replaced;

        public PaySuperannuationEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IPaySuperannuationEvent GetNewItem()
        {
            return new PaySuperannuationEvent { DateOccurred = DateTime.Today };
        }

        public string GetNextEventId()
        {
            return CashEventRules.NextNumber(Prefix, Records.Select(r => r.EventId));
        }

        /// <summary>
        /// Example: pay 42, index 0 gives 42001 and index 2 gives 42003.
        /// </summary>
        public static int LineId(int employeePaymentEventId, int index)
        {
            return employeePaymentEventId * 1000 + index + 1;
        }

        /// <summary>The superannuation lines of recorded pays not paid yet.</summary>
        public List<IPaySuperSummaryProjection> GetUnpaidSuperannuation()
        {
            // 0 is the id an unsaved payment carries (GetReversal resets to it), so every saved
            // payment is counted.
            var paid = PaidLineIds(0);
            var rows = new List<IPaySuperSummaryProjection>();
            foreach (var pay in Database.Table<EmployeePaymentEvent>())
            {
                for (var i = 0; i < pay.Lines.Count; i++)
                {
                    var line = pay.Lines[i];
                    // A line is listed only if it is a non-zero super line, no payment has paid
                    // its id, and no pay liability has paid its pay and category. The liability
                    // check is by category, not by line.
                    if (line.Type.IsSuper() && line.Amount != 0 && !paid.Contains(LineId(pay.Id, i)) && !PaidByLiabilities(pay.Id, line.PayrollCategoryId))
                    {
                        var category = Database.FindById<PayrollCategory>(line.PayrollCategoryId);
                        // The fund is the one on the first payroll details found for the employee,
                        // or null. AccountId falls back to 0 when the category has no payable
                        // account; Validate reports that when the payment is saved, unless some
                        // account has id 0.
                        var fundId = Database.Table<EmployeePayrollDetails>().FirstOrDefault(d => d.EmployeeId == pay.EmployeeId)?.SuperannuationFundId;
                        rows.Add(new PaySuperSummary
                        {
                            EmployeePaymentEventId = pay.Id, EmployeePaymentEventLineId = LineId(pay.Id, i), PayrollCategoryId = line.PayrollCategoryId, CardId = pay.EmployeeId,
                            SuperannuationFundId = fundId, SuperannuationFundName = FundName(fundId), AccountId = PayrollAccounts.Payable(Database, category, line.Type) ?? 0,
                            Amount = line.Amount, DateOccurred = pay.PaymentDate, PayPeriodStart = pay.PayPeriodStart, PayPeriodEnd = pay.PayPeriodEnd, IsReversal = pay.IsReversal,
                        });
                    }
                }
            }
            return rows;
        }

        /// <summary>The lines a saved payment paid, as the screen lists them.</summary>
        public List<IPaySuperSummaryProjection> GetPaidSuperannuation(PaySuperannuationEvent payment)
        {
            // The cast throws if a line is not a PaySuperannuationEventLine. When the pay no
            // longer exists, the date falls back to the line's pay period end.
            return payment.Lines.Cast<PaySuperannuationEventLine>().Select(l => (IPaySuperSummaryProjection)new PaySuperSummary
            {
                EmployeePaymentEventId = l.EmployeePaymentEventId, EmployeePaymentEventLineId = l.EmployeePaymentEventLineId, PayrollCategoryId = l.PayrollCategoryId, CardId = l.CardId,
                SuperannuationFundId = l.SuperannuationFundId, SuperannuationFundName = FundName(l.SuperannuationFundId), AccountId = l.AccountId, Amount = l.Amount.Value,
                DateOccurred = Database.FindById<EmployeePaymentEvent>(l.EmployeePaymentEventId)?.PaymentDate ?? l.PayPeriodEnd, PayPeriodStart = l.PayPeriodStart, PayPeriodEnd = l.PayPeriodEnd, IsReversal = l.IsReversal,
            }).ToList();
        }

        /// <summary>Each pay and payroll category whose superannuation a payment has paid.</summary>
        public List<Tuple<int, int>> GetPaidPayCategories()
        {
            var paid = PaidLineIds(0);
            // Only lines whose id is still paid overall are kept, so a paid-then-reversed line
            // drops out. Distinct lists a pay and category once, however many lines share them.
            return Records.SelectMany(r => r.Lines).Cast<PaySuperannuationEventLine>().Where(l => paid.Contains(l.EmployeePaymentEventLineId))
                .Select(l => Tuple.Create(l.EmployeePaymentEventId, l.PayrollCategoryId)).Distinct().ToList();
        }

        /// <summary>The payment as a record the company file keeps, each line with the category and employee of the pay line it pays.</summary>
        public PaySuperannuationEvent Record(IPaySuperannuationEvent payment)
        {
            // An existing record is reused as it is, but its Lines are replaced in both cases.
            var record = payment as PaySuperannuationEvent ?? new PaySuperannuationEvent { EventId = payment.EventId, DateOccurred = payment.DateOccurred, Memo = payment.Memo, AccountId = payment.AccountId, IsReversal = payment.IsReversal };
            record.Lines = payment.Lines.Select(l =>
            {
                var pay = Database.FindById<EmployeePaymentEvent>(l.EmployeePaymentEventId);
                // This recovers the place on the pay from the line id. Example: 42003 − LineId(42,
                // 0) = 42003 − 42001 = 2, the third line. An id outside the pay's lines leaves
                // payLine null, and the category becomes 0.
                var index = pay == null ? -1 : l.EmployeePaymentEventLineId - LineId(pay.Id, 0);
                var payLine = index >= 0 && index < pay.Lines.Count ? pay.Lines[index] : null;
                // Lines that are already records are kept unchanged; only other lines are rebuilt
                // from the pay.
                return (IPaySuperannuationEventLine)(l as PaySuperannuationEventLine ?? new PaySuperannuationEventLine
                {
                    EmployeePaymentEventId = l.EmployeePaymentEventId, EmployeePaymentEventLineId = l.EmployeePaymentEventLineId, PayrollCategoryId = payLine?.PayrollCategoryId ?? 0, CardId = pay?.EmployeeId ?? 0,
                    SuperannuationFundId = l.SuperannuationFundId, AccountId = l.AccountId, Amount = new MutableAmount { Value = l.Amount?.Value ?? 0 }, PayPeriodStart = l.PayPeriodStart, PayPeriodEnd = l.PayPeriodEnd, IsReversal = l.IsReversal,
                });
            }).ToList();
            return record;
        }

        /// <summary>Stops at the rules' errors without saving.</summary>
        public void Check(IPaySuperannuationEvent payment)
        {
            // Warnings are ignored here; only errors stop the save.
            var errors = Validate(payment).Where(r => r.Severity == Severity.Error).ToList();
            if (errors.Any())
            {
                throw new VALNEVIK.Huxley.API.HuxleyValidationException(errors);
            }
        }

        public override IPaySuperannuationEvent InsertItem(IPaySuperannuationEvent item, out IEnumerable<IValidationResult> results)
        {
            // A number given by the caller is kept; only a blank one gets the next PS number.
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            return base.InsertItem(item, out results);
        }

        public override IPaySuperannuationEvent UpdateItem(IPaySuperannuationEvent item, out IEnumerable<IValidationResult> results)
        {
            // This must be read before the base update replaces the stored record. The finally
            // clears it even when the update throws, so a later insert or delete never negates a
            // stale record.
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

        public IEnumerable<IJournalTransaction> PreviewEvent(IPaySuperannuationEvent businessEvent)
        {
            // The preview uses the same postings that OnSaving posts, under the source "CD".
            return CashEventRules.Preview(Postings(businessEvent), businessEvent.DateOccurred, businessEvent.Memo, "CD");
        }

        /// <summary>A new, unsaved payment that undoes the given one: the same lines with the amounts negated, so the superannuation is unpaid again.</summary>
        public IPaySuperannuationEvent GetReversal(IPaySuperannuationEvent businessEvent)
        {
            // Unlike the payment it undoes, the reversal keeps the original's date rather than
            // today's.
            var reversal = Database.Copy((PaySuperannuationEvent)businessEvent);
            reversal.Id = 0;
            reversal.EventId = null;
            reversal.IsReversal = true;
            reversal.ReversedPaySuperannuationEventId = businessEvent.Id;
            foreach (var line in reversal.Lines)
            {
                // Negative amounts count −1 in PaidLineIds. A line paid once and then reversed
                // sums to 0, so it is listed as unpaid again.
                line.Amount.Value = -line.Amount.Value;
                line.IsReversal = true;
            }
            return reversal;
        }

        public bool IsFinanciallyEditable(IPaySuperannuationEvent businessEvent)
        {
            return CashEventRules.IsFinanciallyEditable(Database, businessEvent.DateOccurred);
        }

        /// <summary>A payment needs an account to pay from and a line; a pay line's superannuation cannot be paid twice.</summary>
        protected override IEnumerable<IValidationResult> Validate(IPaySuperannuationEvent item)
        {
            if (!CashEventRules.IsFinanciallyEditable(Database, item.DateOccurred))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.DateOccurred), "The date falls in a locked period.");
            }
            if (!Database.Table<Account>().Any(a => a.Id == item.AccountId && !a.IsHeader))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.AccountId), "An account to pay from is required.");
            }
            if (!item.Lines.Any())
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Lines), "Choose the superannuation to pay.");
            }
            // The payment itself is excluded, so updating a payment does not flag its own lines as
            // already paid.
            var paid = PaidLineIds(item.Id);
            // Only positive lines are checked, so a reversal's negative lines never count as
            // paying twice.
            foreach (var line in item.Lines.OfType<PaySuperannuationEventLine>().Where(l => l.Amount.Value > 0 && (paid.Contains(l.EmployeePaymentEventLineId) || PaidByLiabilities(l.EmployeePaymentEventId, l.PayrollCategoryId))))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Lines), string.Format("The superannuation of {0} for the pay period ending {1:d} has been paid already.", Database.FindById<Card>(line.CardId)?.Name, line.PayPeriodEnd));
            }
            // A line's account only has to exist; a header account passes here, unlike the account
            // paid from.
            if (item.Lines.Any(l => !Database.Table<Account>().Any(a => a.Id == l.AccountId)))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.Lines), "The superannuation category has no payable account.");
            }
        }

        protected override void OnSaving(PaySuperannuationEvent record)
        {
            if (_replaced != null)
            {
                // The old postings are undone on the old date before the new ones are posted on
                // the new date, so a changed date or account moves the whole entry.
                JournalRules.Post(Database, Postings(_replaced), -1, _replaced.DateOccurred);
            }
            JournalRules.Post(Database, Postings(record), 1, record.DateOccurred);
        }

        protected override void OnDeleting(PaySuperannuationEvent record)
        {
            JournalRules.Post(Database, Postings(record), -1, record.DateOccurred);
        }

        /// <summary>The lines debited to the accounts the superannuation is owed in (one line for each account); the total credited to the account paid from.</summary>
        private IList<IGeneralAccountingEventLine> Postings(IPaySuperannuationEvent payment)
        {
            // Example: two lines of 100 and 50 owed in account 7 make one debit of 150 to account
            // 7, and 150 is credited to the account paid from. A missing pay-from account is
            // posted as 0.
            var postings = payment.Lines.GroupBy(l => l.AccountId)
                .Select(g => (IGeneralAccountingEventLine)new GeneralJournalLine { AccountId = g.Key, Amount = g.Sum(l => l.Amount.Value), IsCredit = false, Memo = payment.Memo }).ToList();
            postings.Add(new GeneralJournalLine { AccountId = payment.AccountId ?? 0, Amount = payment.Lines.Sum(l => l.Amount.Value), IsCredit = true, Memo = payment.Memo });
            // Entries that come to zero are dropped, such as an account whose lines cancel out.
            return postings.Where(p => p.Amount != 0).ToList();
        }

        /// <summary>The pay lines paid by the payments other than the one given: paid more often than reversed.</summary>
        private HashSet<int> PaidLineIds(int exceptId)
        {
            // Each line counts only by its sign: +1 if positive, −1 if negative, 0 if zero,
            // whatever its size. Paid, reversed and paid again gives +1 −1 +1 = 1, so the line is
            // paid.
            return new HashSet<int>(Records.Where(r => r.Id != exceptId).SelectMany(r => r.Lines).GroupBy(l => l.EmployeePaymentEventLineId)
                .Where(g => g.Sum(l => Math.Sign(l.Amount.Value)) > 0).Select(g => g.Key));
        }

        private bool PaidByLiabilities(int employeePaymentEventId, int payrollCategoryId)
        {
            // The same sign count is taken over pay liability lines of the category whose pay ids
            // include the pay.
            return Database.Table<PayLiability>().SelectMany(p => p.Lines).Where(l => l.PayrollCategoryId == payrollCategoryId && l.EmployeePaymentEventIds.Contains(employeePaymentEventId)).Sum(l => Math.Sign(l.Amount)) > 0;
        }

        private string FundName(int? superannuationFundId)
        {
            // Null when no fund is given or the fund is not found.
            return superannuationFundId.HasValue ? Database.FindById<SuperannuationFund>(superannuationFundId.Value)?.Description : null;
        }
    }
}
