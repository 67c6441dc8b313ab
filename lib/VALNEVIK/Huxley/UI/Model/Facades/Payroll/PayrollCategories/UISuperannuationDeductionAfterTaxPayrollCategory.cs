using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>Superannuation taken from pay after tax, on its screen.</summary>
    public class UISuperannuationDeductionAfterTaxPayrollCategory : UISuperannuationPayrollCategory<ISuperannuationDeductionAfterTaxPayrollCategory>
    {
        public UISuperannuationDeductionAfterTaxPayrollCategory()
        {
        }

        public UISuperannuationDeductionAfterTaxPayrollCategory(ISuperannuationDeductionAfterTaxPayrollCategory category) : base(category)
        {
        }

        /// <summary>What the contribution is paid on, as this kind of category names it.</summary>
        public SuperDeductionAfterTaxContributionBasis ContributionBasis
        {
            get { return BusinessObject.DeductionAfterTaxContributionBasis; }
            set { BusinessObject.DeductionAfterTaxContributionBasis = value; OnPropertyChanged(nameof(ContributionBasis)); }
        }
    }
}
