/*
 * A payroll category whose constructor sets Type to the after-tax superannuation deduction kind;
 * all other state comes from PayrollCategory.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>Superannuation taken from pay after tax.</summary>
    public class SuperannuationDeductionAfterTaxPayrollCategory : PayrollCategory, ISuperannuationDeductionAfterTaxPayrollCategory
    {
        public SuperannuationDeductionAfterTaxPayrollCategory()
        {
            Type = PayrollCategoryType.SuperannuationDeductionAfterTax;
        }
    }
}
