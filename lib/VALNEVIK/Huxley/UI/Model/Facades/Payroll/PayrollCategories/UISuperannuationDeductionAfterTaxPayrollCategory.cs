using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>Superannuation taken from pay after tax, on its screen.</summary>
    public class UISuperannuationDeductionAfterTaxPayrollCategory : UISuperannuationPayrollCategory
    {
        public UISuperannuationDeductionAfterTaxPayrollCategory()
        {
        }

        public UISuperannuationDeductionAfterTaxPayrollCategory(ISuperannuationDeductionAfterTaxPayrollCategory category) : base(category)
        {
        }
    }
}
