/*
 * Stores each employee's payroll details and their standard pay lines. Lines are made by one
 * private factory, which the public GetNew… methods wrap with fixed flags.
 * UpdateEmployeesWithPayrollDetailLine edits the stored records in place and saves them without
 * validation. NumberLines gives ids to new lines across all records, both there and whenever a
 * record is saved. GetCalculatedPayHistory joins stored registers with empty ones for the
 * categories of the standard pay.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Employees' payroll details: one for each employee card, its standard pay lines naming the
    /// payroll categories the employee is paid by. Lines get ids when stored.
    /// </summary>
    public class EmployeePayrollDetailsService : StoreService<IEmployeePayrollDetails, EmployeePayrollDetails>, IIntEmployeePayrollDetailsService, IEmployeePayrollDetailsService
    {
        public EmployeePayrollDetailsService(CompanyFileDatabase database) : base(database)
        {
        }

        public IEmployeePayrollDetails GetEmployeePayrollDetailsByEmployee(int employeeId)
        {
            // The lookup is by employee card, not by details id.
            return Database.Copy(Records.FirstOrDefault(d => d.EmployeeId == employeeId));
        }

        public IBasicPayrollCategoryRef GetNewBasicPayrollCategoryRefVO(int payrollCategoryId, PayrollCategoryType payrollCategoryType)
        {
            return new BasicPayrollCategoryRef { PayrollCategoryId = payrollCategoryId, PayrollCategoryType = payrollCategoryType };
        }

        /// <summary>
        /// Takes the category's line off the removed employees' standard pay and adds one to the
        /// added employees' (entered on each pay when it is user defined); an employee gets payroll
        /// details when first linked.
        /// </summary>
        public void UpdateEmployeesWithPayrollDetailLine(IBasicPayrollCategoryRef payrollCategory, List<int> employeesToRemove, List<int> employeesToAdd)
        {
            // Only employees that have details are touched. Every line of the category is removed,
            // so duplicates go too.
            foreach (var details in Records.Where(d => employeesToRemove.Contains(d.EmployeeId)))
            {
                details.StandardPay.RemoveAll(l => l.PayrollCategoryId == payrollCategory.PayrollCategoryId);
            }
            foreach (var employeeId in employeesToAdd)
            {
                // An employee without details gets a new record with the next id, added to Records
                // directly so later employees in the loop find it.
                var details = Records.FirstOrDefault(d => d.EmployeeId == employeeId);
                if (details == null)
                {
                    details = new EmployeePayrollDetails { Id = Database.NextId<EmployeePayrollDetails>(), EmployeeId = employeeId };
                    Records.Add(details);
                }
                // A line is added only when the category is not on the standard pay already, so
                // adding an employee twice leaves a single line.
                if (details.StandardPay.All(l => l.PayrollCategoryId != payrollCategory.PayrollCategoryId))
                {
                    // A line is marked hourly only when the category is a wages category of the
                    // hourly type. Every other category type finds no match and gets false.
                    var hourly = Database.Table<WagesPayrollCategory>().Any(c => c.Id == payrollCategory.PayrollCategoryId && c.WageType == API.Enums.Payroll.WagePayrollCategoryType.Hourly);
                    var line = NewLine(payrollCategory.PayrollCategoryType, payrollCategory.IsUserDefined, hourly);
                    line.PayrollCategoryId = payrollCategory.PayrollCategoryId;
                    details.StandardPay.Add(line);
                }
            }
            // Lines added above have no ids yet, so they are numbered before the save.
            NumberLines();
            Database.Save();
        }

        public IEmployeePayrollDetailsEntitlementAccrual GetNewEntitlementAccrual(int payrollCategoryId, int payrollYear)
        {
            return new EmployeePayrollDetailsEntitlementAccrual { PayrollCategoryId = payrollCategoryId, PayrollYear = payrollYear };
        }

        /// <summary>
        /// The employee's pay history of a payroll year (0: the current one, the year of today when none is set): the registers kept, and
        /// an empty one for each other category of the standard pay.
        /// </summary>
        public IEnumerable<IEmployeePayrollCategoryRegisters> GetCalculatedPayHistory(int employeeId, int payrollYear)
        {
            var details = Records.FirstOrDefault(d => d.EmployeeId == employeeId);
            if (details == null)
            {
                return Enumerable.Empty<IEmployeePayrollCategoryRegisters>();
            }
            // The year is chosen in order. For example, with payrollYear 0 and a CurrentYear of 0
            // in the settings, the year comes from today's date.
            var current = Database.Table<PayrollSettings>().FirstOrDefault()?.CurrentYear ?? 0;
            var year = payrollYear != 0 ? payrollYear : current != 0 ? current : AR.Common.Utility.DateUtility.GetPayrollYear(System.DateTime.Today);
            // Registers are copied, so changes made by the caller do not reach the stored records.
            var kept = Database.Table<EmployeePayrollCategoryRegisters>().Where(r => r.EmployeePayrollDetailsId == details.Id && r.PayrollYear == year)
                .Select(r => (IEmployeePayrollCategoryRegisters)Database.Copy(r)).ToList();
            // Empty registers are not stored. Each has no month amounts, and it is made only for a
            // standard pay category that has no kept register.
            var missing = details.StandardPay.Where(l => kept.All(r => r.PayrollCategoryId != l.PayrollCategoryId))
                .Select(l => (IEmployeePayrollCategoryRegisters)new EmployeePayrollCategoryRegisters { EmployeePayrollDetailsId = details.Id, PayrollCategoryId = l.PayrollCategoryId, PayrollYear = year });
            return kept.Concat(missing).ToList();
        }

        public IEmployeePayrollDetailsSalaryLine GetNewSalaryLine() => NewLine(PayrollCategoryType.Wages, false);

        public IEmployeePayrollDetailsHourlyLine GetNewHourlyLine() => NewLine(PayrollCategoryType.Wages, false, true);

        public IEmployeePayrollDetailsTaxLine GetNewTaxLine() => NewLine(PayrollCategoryType.Tax, false);

        public IEmployeePayrollDetailsDeductionLine GetNewDeductionLine() => NewLine(PayrollCategoryType.Deduction, false);

        public IEmployeePayrollDetailsUserDefinedDeductionLine GetNewUserDefinedDeductionLine() => NewLine(PayrollCategoryType.Deduction, true);

        public IEmployeePayrollDetailsExpenseLine GetNewExpenseLine() => NewLine(PayrollCategoryType.Expense, false);

        public IEmployeePayrollDetailsEntitlementLine GetNewEntitlementLine() => NewLine(PayrollCategoryType.Entitlements, false);

        public IEmployeePayrollDetailsUserDefinedEntitlementLine GetNewUserDefinedEntitlementLine() => NewLine(PayrollCategoryType.Entitlements, true);

        public IEmployeePayrollDetailsSuperannuationExpenseLine GetNewSuperannuationExpenseLine() => NewLine(PayrollCategoryType.SuperannuationExpense, false);

        public IEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine GetNewUserDefinedSuperannuationExpenseLine() => NewLine(PayrollCategoryType.SuperannuationExpense, true);

        public IEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine GetNewSuperannuationDeductionBeforeTaxLine() => NewLine(PayrollCategoryType.SuperannuationDeductionBeforeTax, false);

        public IEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine GetNewUserDefinedSuperannuationDeductionBeforeTaxLine() => NewLine(PayrollCategoryType.SuperannuationDeductionBeforeTax, true);

        public IEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine GetNewSuperannuationDeductionAfterTaxLine() => NewLine(PayrollCategoryType.SuperannuationDeductionAfterTax, false);

        public IEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine GetNewUserDefinedSuperannuationDeductionAfterTaxLine() => NewLine(PayrollCategoryType.SuperannuationDeductionAfterTax, true);

        /// <summary>An employee has one set of payroll details.</summary>
        protected override IEnumerable<IValidationResult> Validate(IEmployeePayrollDetails item)
        {
            // An employee id of 0 means no card. The duplicate check runs only for a real id and
            // skips the record itself by its Id.
            if (item.EmployeeId == 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(item.EmployeeId), "Payroll details belong to an employee card.");
            }
            else if (Records.Any(d => d.Id != item.Id && d.EmployeeId == item.EmployeeId))
            {
                yield return new ValidationResult(Severity.Error, nameof(item.EmployeeId), "The employee has payroll details already.");
            }
        }

        /// <summary>
        /// Every record's new lines are numbered, not only those of the record being saved.
        /// </summary>
        protected override void OnSaving(EmployeePayrollDetails record)
        {
            NumberLines();
        }

        private static EmployeePayrollDetailsLine NewLine(PayrollCategoryType type, bool userDefined, bool hourly = false)
        {
            return new EmployeePayrollDetailsLine { PayrollCategoryType = type, IsUserDefined = userDefined, IsHourly = hourly };
        }

        private void NumberLines()
        {
            var lines = Records.SelectMany(d => d.StandardPay).ToList();
            // New ids follow the highest id on any standard pay line; with no lines at all the
            // first id is 1. For example, with ids 1, 2 and 5, two new lines get 6 and 7.
            var next = lines.Select(l => l.Id).DefaultIfEmpty().Max() + 1;
            foreach (var line in lines.OfType<EmployeePayrollDetailsLine>().Where(l => l.IsNew))
            {
                line.Id = next++;
            }
        }
    }
}
