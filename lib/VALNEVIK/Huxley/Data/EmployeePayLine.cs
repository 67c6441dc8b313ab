/*
 * Models an employee's pay lines and turns any template line into one of these records. From
 * returns a line that is already a record unchanged. Otherwise it builds the subclass for the
 * first interface the line matches, and that subclass's id setter also sets Type. Records runs
 * From over every line of a template in place.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A line of one employee's pay: a payroll category with its hours and amount (hours accrued for an entitlement), and the jobs its amount is allocated to; its subclass tells its kind.</summary>
    public class EmployeePayLine : IEmployeePaymentTemplateLine, IEmployeePaymentTemplateFinancialLine
    {
        public int PayrollCategoryId { get; set; }
        public PayrollCategoryType Type { get; set; }
        public decimal Hours { get; set; }
        public decimal Amount { get; set; }
        public int AccountId { get; set; }
        public List<IEmployeePaymentTemplateJobAllocation> JobAllocationList { get; set; } = new List<IEmployeePaymentTemplateJobAllocation>();

        /// <summary>
        /// Through this interface the amount is nullable, but a record always supplies its decimal
        /// value and never null.
        /// </summary>
        decimal? IEmployeePaymentTemplateFinancialLine.Amount => Amount;

        /// <summary>The line as a record the company file keeps: itself, or a record of its kind with its values (a line made at run time).</summary>
        public static EmployeePayLine From(IEmployeePaymentTemplateLineBase line)
        {
            // A line that is already a record is returned as is, not copied, so changes to the
            // result also change the caller's line.
            var record = line as EmployeePayLine;
            if (record != null)
            {
                return record;
            }
            // The checks run in order and the first match decides the kind, so for a line
            // implementing several of these interfaces, moving a branch changes the result.
            var hourly = line as IEmployeePaymentTemplateHourlyWagesLine;
            if (hourly != null)
            {
                // Only the hourly kind also carries an entitlement category and start and end
                // dates.
                record = new EmployeePayHourlyWagesLine { HourlyWagesPayrollCategoryId = hourly.HourlyWagesPayrollCategoryId, EntitlementPayrollCategoryId = hourly.EntitlementPayrollCategoryId, StartDate = hourly.StartDate, EndDate = hourly.EndDate };
            }
            else if (line is IEmployeePaymentTemplateDeductionLine)
            {
                record = new EmployeePayDeductionLine { DeductionPayrollCategoryId = ((IEmployeePaymentTemplateDeductionLine)line).DeductionPayrollCategoryId };
            }
            else if (line is IEmployeePaymentTemplateTaxLine)
            {
                record = new EmployeePayTaxLine { TaxPayrollCategoryId = ((IEmployeePaymentTemplateTaxLine)line).TaxPayrollCategoryId };
            }
            else if (line is IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine)
            {
                record = new EmployeePaySuperannuationDeductionBeforeTaxLine { SuperannuationDeductionBeforeTaxPayrollCategoryId = ((IEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine)line).SuperannuationDeductionBeforeTaxPayrollCategoryId };
            }
            else if (line is IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine)
            {
                record = new EmployeePaySuperannuationDeductionAfterTaxLine { SuperannuationDeductionAfterTaxPayrollCategoryId = ((IEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine)line).SuperannuationDeductionAfterTaxPayrollCategoryId };
            }
            else if (line is IEmployeePaymentTemplateSuperannuationExpenseLine)
            {
                var super = (IEmployeePaymentTemplateSuperannuationExpenseLine)line;
                // The expense kinds carry their expense account across as well as the category.
                record = new EmployeePaySuperannuationExpenseLine { SuperannuationExpensePayrollCategoryId = super.SuperannuationExpensePayrollCategoryId, ExpenseAccountId = super.ExpenseAccountId };
            }
            else if (line is IEmployeePaymentTemplateExpenseLine)
            {
                var expense = (IEmployeePaymentTemplateExpenseLine)line;
                record = new EmployeePayExpenseLine { ExpensePayrollCategoryId = expense.ExpensePayrollCategoryId, ExpenseAccountId = expense.ExpenseAccountId };
            }
            else if (line is IEmployeePaymentTemplateEntitlementLine)
            {
                record = new EmployeePayEntitlementLine { EntitlementPayrollCategoryId = ((IEmployeePaymentTemplateEntitlementLine)line).EntitlementPayrollCategoryId };
            }
            else
            {
                // Any other line becomes a wages line and must implement
                // IEmployeePaymentTemplateLine, or the cast throws. A null line also reaches this
                // point and throws NullReferenceException.
                record = new EmployeePayLine { PayrollCategoryId = ((IEmployeePaymentTemplateLine)line).PayrollCategoryId, Type = PayrollCategoryType.Wages };
            }
            // Every newly built record gets hours, amount and account here. Job allocations are
            // not copied, so a new record starts with an empty allocation list.
            record.Hours = line.Hours;
            record.Amount = line.Amount;
            record.AccountId = line.AccountId;
            return record;
        }

        /// <summary>Every line of the pay made a record the company file keeps, in the same order.</summary>
        public static List<EmployeePayLine> Records(IEmployeePaymentTemplate template)
        {
            // Each line is replaced inside the template's own list, so afterwards the template
            // holds records. An empty template gives an empty list.
            for (var i = 0; i < template.Lines.Count; i++)
            {
                template.Lines[i] = From(template.Lines[i]);
            }
            // The cast cannot fail because From always returns an EmployeePayLine. The result is a
            // new list holding the same objects.
            return template.Lines.Cast<EmployeePayLine>().ToList();
        }
    }
}
