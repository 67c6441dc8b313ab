using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.Services.PayrollAU;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Recorded pays: numbered with the next cheque number of the account paid from (PAY000001 and on
    /// while it has none), paying the net pay from the account; wages are debited to their categories'
    /// accounts (the payroll expense account otherwise), tax and deductions credited to their payable
    /// accounts, employer superannuation and expenses debited to an expense and credited to a payable
    /// account. Each line adds to the employee's register of its category for the month (hours, for an
    /// entitlement).
    /// </summary>
    public class EmployeePaymentEventService : StoreService<IEmployeePaymentEvent, EmployeePaymentEvent>, IIntEmployeePaymentEventService
    {
        private const string Prefix = "PAY";
        private EmployeePaymentEvent _replaced;

        public EmployeePaymentEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IEmployeePaymentEvent InsertItem(IEmployeePaymentEvent item, out IEnumerable<IValidationResult> results)
        {
            var payment = (EmployeePaymentEvent)item;
            payment.Amount = PayCalculator.NetPay(payment.Lines);
            payment.Uid = payment.Uid == Guid.Empty ? Guid.NewGuid() : payment.Uid;
            if (string.IsNullOrWhiteSpace(payment.EventId))
            {
                payment.EventId = payment.IsReversal ? GetNextReversalEventId() : GetNextEventId(payment.AccountId);
            }
            return base.InsertItem(item, out results);
        }

        public IEmployeePaymentEventAllocation GetNewEmployeePaymentEventAllocation()
        {
            return new EmployeePaymentEventAllocation();
        }

        public string GetNextReversalEventId()
        {
            return CashEventRules.NextNumber(Prefix, Records.Select(r => r.EventId));
        }

        /// <summary>The next cheque number of the account, shared with liability payments, pay bills, spend money and refunds; the next PAY number when it has none.</summary>
        public string GetNextEventId(int accountId)
        {
            return NextCheque(Database, accountId) ?? GetNextReversalEventId();
        }

        /// <summary>One more than the highest all-digit number paid out of the account (Pay Bill's count, pays and liability payments among it); null when there is none.</summary>
        internal static string NextCheque(CompanyFileDatabase database, int accountId)
        {
            var next = new PayBillEventService(database).GetNextEventId(accountId);
            return next.All(char.IsDigit) ? next : null;
        }

        /// <summary>Marks the cheques of those pays (by id or number) as printed.</summary>
        public void SetChequeAlreadyPrinted(int[] ids, string[] eventIds)
        {
            foreach (var record in Records.Where(r => ids.Contains(r.Id) || eventIds.Contains(r.EventId)))
            {
                record.ChequeAlreadyPrinted = true;
            }
            Database.Save();
        }

        /// <summary>Marks the pay's line for the job as charged on to the job's customer, or, when it is, as not.</summary>
        public void ReimburseExpenses(int employeePaymentEventId, int lineId, int? jobId)
        {
            var record = Records.FirstOrDefault(r => r.Id == employeePaymentEventId);
            if (record == null)
            {
                return;
            }
            var key = lineId + ":" + jobId;
            if (!record.ReimbursedLines.Remove(key))
            {
                record.ReimbursedLines.Add(key);
            }
            Database.Save();
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(IEmployeePaymentEvent businessEvent)
        {
            var payment = (EmployeePaymentEvent)businessEvent;
            payment.Amount = PayCalculator.NetPay(payment.Lines);
            return CashEventRules.Preview(Postings(payment), payment.PaymentDate, payment.Memo, "PR");
        }

        /// <summary>A new, unsaved pay that undoes the given one: every line and the amount negated, dated today.</summary>
        public IEmployeePaymentEvent GetReversal(IEmployeePaymentEvent businessEvent)
        {
            var reversal = Database.Copy((EmployeePaymentEvent)businessEvent);
            reversal.Id = 0;
            reversal.EventId = null;
            reversal.Uid = Guid.Empty;
            reversal.IsReversal = true;
            reversal.PaymentDate = DateTime.Today;
            reversal.Lines.ForEach(l => { l.Amount = -l.Amount; l.Hours = -l.Hours; });
            reversal.Amount = -reversal.Amount;
            reversal.PaySlipStatus = API.Enums.DocumentAction.None;
            reversal.ChequeAlreadyPrinted = false;
            return reversal;
        }

        public bool IsFinanciallyEditable(IEmployeePaymentEvent businessEvent)
        {
            return CashEventRules.IsFinanciallyEditable(Database, businessEvent.PaymentDate);
        }

        public override IEmployeePaymentEvent UpdateItem(IEmployeePaymentEvent item, out IEnumerable<IValidationResult> results)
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

        /// <summary>Records how the pay slips of those pays were delivered.</summary>
        public void UpdateDocumentActionPerformed(IList<int> employeePaymentEventIds, API.Enums.DocumentAction documentAction)
        {
            foreach (var record in Records.Where(r => employeePaymentEventIds.Contains(r.Id)))
            {
                record.PaySlipStatus = documentAction;
            }
            Database.Save();
        }

        protected override IEnumerable<IValidationResult> Validate(IEmployeePaymentEvent item)
        {
            var payment = (EmployeePaymentEvent)item;
            if (!CashEventRules.IsFinanciallyEditable(Database, payment.PaymentDate))
            {
                yield return new ValidationResult(Severity.Error, nameof(payment.PaymentDate), "The payment date falls in a locked period.");
            }
            if (payment.Amount < 0 && !payment.IsReversal)
            {
                yield return new ValidationResult(Severity.Error, nameof(payment.Amount), "The employee's deductions and tax are more than the wages.");
            }
            foreach (var posting in Postings(payment).Where(p => p.AccountId == 0))
            {
                yield return new ValidationResult(Severity.Error, "Lines", string.Format("The payroll category {0} has no linked account, and no payroll linked account is set for it.", posting.Memo));
            }
        }

        protected override void OnSaving(EmployeePaymentEvent record)
        {
            if (_replaced != null)
            {
                JournalRules.Post(Database, Postings(_replaced), -1, _replaced.PaymentDate);
                AddToRegisters(_replaced, -1);
            }
            JournalRules.Post(Database, Postings(record), 1, record.PaymentDate);
            AddToRegisters(record, 1);
        }

        protected override void OnDeleting(EmployeePaymentEvent record)
        {
            JournalRules.Post(Database, Postings(record), -1, record.PaymentDate);
            AddToRegisters(record, -1);
        }

        private void AddToRegisters(EmployeePaymentEvent record, int sign)
        {
            var detailsId = Database.Table<EmployeePayrollDetails>().FirstOrDefault(d => d.EmployeeId == record.EmployeeId)?.Id ?? 0;
            var year = Database.Table<PayrollSettings>().FirstOrDefault()?.CurrentYear ?? record.PaymentDate.Year;
            var registers = Database.Table<EmployeePayrollCategoryRegisters>();
            foreach (var line in record.Lines)
            {
                var register = registers.FirstOrDefault(r => r.EmployeePayrollDetailsId == detailsId && r.PayrollCategoryId == line.PayrollCategoryId && r.PayrollYear == year);
                if (register == null)
                {
                    register = new EmployeePayrollCategoryRegisters { Id = Database.NextId<EmployeePayrollCategoryRegisters>(), EmployeePayrollDetailsId = detailsId, PayrollCategoryId = line.PayrollCategoryId, PayrollYear = year };
                    registers.Add(register);
                }
                register.MonthAmounts[record.PaymentDate.Month - 1] += sign * (line.Type == PayrollCategoryType.Entitlements ? line.Hours : line.Amount);
            }
        }

        /// <summary>The journal of a pay, each line of a category naming it; a line whose account cannot be found has account 0 and the category's name as memo.</summary>
        public IList<IGeneralAccountingEventLine> Postings(EmployeePaymentEvent payment)
        {
            var postings = new List<IGeneralAccountingEventLine>();
            foreach (var line in payment.Lines.Where(l => l.Amount != 0))
            {
                var category = Database.FindById<PayrollCategory>(line.PayrollCategoryId);
                var name = category?.Name;
                if (PayCalculator.IsWages(line.Type))
                {
                    postings.Add(Line(PayrollAccounts.Expense(Database, category, line.Type), line.Amount, false, name, line.PayrollCategoryId));
                }
                else if (PayCalculator.IsWithheld(line.Type))
                {
                    postings.Add(Line(PayrollAccounts.Payable(Database, category, line.Type), line.Amount, true, name, line.PayrollCategoryId));
                }
                else if (line.Type == PayrollCategoryType.Superannuation || line.Type == PayrollCategoryType.Expense)
                {
                    postings.Add(Line(PayrollAccounts.Expense(Database, category, line.Type), line.Amount, false, name, line.PayrollCategoryId));
                    postings.Add(Line(PayrollAccounts.Payable(Database, category, line.Type), line.Amount, true, name, line.PayrollCategoryId));
                }
            }
            postings.Add(Line(payment.AccountId, payment.Amount, true, payment.Memo, null));
            return postings.Where(p => p.Amount != 0).ToList();
        }

        private static IGeneralAccountingEventLine Line(int? accountId, decimal amount, bool isCredit, string memo, int? payrollCategoryId)
        {
            return new PayrollPosting { AccountId = accountId ?? 0, Amount = amount, IsCredit = isCredit, Memo = memo, PayrollCategoryId = payrollCategoryId };
        }
    }
}
