using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>Superannuation the employer pays on top of wages, on its screen.</summary>
    public class UISuperannuationExpensePayrollCategory : UISuperannuationPayrollCategory<ISuperannuationExpensePayrollCategory>
    {
        public UISuperannuationExpensePayrollCategory()
        {
        }

        public UISuperannuationExpensePayrollCategory(ISuperannuationExpensePayrollCategory category) : base(category)
        {
        }

        /// <summary>What the contribution is paid on, as this kind of category names it.</summary>
        public ExpensePayrollCategoryContributionBasis ContributionBasis
        {
            get { return BusinessObject.ExpenseContributionBasis; }
            set { BusinessObject.ExpenseContributionBasis = value; OnPropertyChanged(nameof(ContributionBasis)); }
        }
    }
}
