/*
 * A payroll category whose constructor sets Type to the before-tax superannuation deduction kind;
 * all other state comes from PayrollCategory.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>Salary sacrifice superannuation.</summary>
    public class SuperannuationDeductionBeforeTaxPayrollCategory : PayrollCategory, ISuperannuationDeductionBeforeTaxPayrollCategory
    {
        public SuperannuationDeductionBeforeTaxPayrollCategory()
        {
            Type = PayrollCategoryType.SuperannuationDeductionBeforeTax;
        }
    }
}
