/*
 * Payroll category for deductions; the constructor fixes Type to Deduction, so every new instance
 * starts as that kind.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A deduction from pay.</summary>
    public class DeductionPayrollCategory : PayrollCategory, IDeductionPayrollCategory
    {
        public DeductionPayrollCategory()
        {
            Type = PayrollCategoryType.Deduction;
        }
    }
}
