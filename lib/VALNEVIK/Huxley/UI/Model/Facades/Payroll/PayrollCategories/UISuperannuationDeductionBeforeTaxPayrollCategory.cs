/*
 * Fixes the generic superannuation facade to the before-tax deduction interface. Every property
 * and the linked employee handling come unchanged from the shared generic class.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>Salary sacrifice superannuation, on its screen.</summary>
    public class UISuperannuationDeductionBeforeTaxPayrollCategory : UISuperannuationPayrollCategory<ISuperannuationDeductionBeforeTaxPayrollCategory>
    {
        public UISuperannuationDeductionBeforeTaxPayrollCategory()
        {
        }

        public UISuperannuationDeductionBeforeTaxPayrollCategory(ISuperannuationDeductionBeforeTaxPayrollCategory category) : base(category)
        {
        }
    }
}
