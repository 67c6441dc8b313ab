/*
 * Payroll category for employer expenses; the constructor fixes Type to Expense for every new
 * instance.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An employer expense.</summary>
    public class ExpensePayrollCategory : PayrollCategory, IExpensePayrollCategory
    {
        public ExpensePayrollCategory()
        {
            Type = PayrollCategoryType.Expense;
        }
    }
}
