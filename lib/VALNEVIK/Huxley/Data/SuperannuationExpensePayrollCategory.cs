/*
 * A payroll category whose constructor sets Type to the superannuation expense kind; other state
 * comes from PayrollCategory.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>Superannuation the employer pays.</summary>
    public class SuperannuationExpensePayrollCategory : PayrollCategory, ISuperannuationExpensePayrollCategory
    {
        public SuperannuationExpensePayrollCategory()
        {
            Type = PayrollCategoryType.SuperannuationExpense;
        }
    }
}
