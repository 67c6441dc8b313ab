using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>Superannuation the employer pays on top of wages, on its screen.</summary>
    public class UISuperannuationExpensePayrollCategory : UISuperannuationPayrollCategory
    {
        public UISuperannuationExpensePayrollCategory()
        {
        }

        public UISuperannuationExpensePayrollCategory(ISuperannuationExpensePayrollCategory category) : base(category)
        {
        }
    }
}
