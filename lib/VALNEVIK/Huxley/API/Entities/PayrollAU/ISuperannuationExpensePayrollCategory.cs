using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>Superannuation the employer pays on top of wages.</summary>
    public interface ISuperannuationExpensePayrollCategory : ISuperannuationPayrollCategory
    {
        ExpensePayrollCategoryContributionBasis ExpenseContributionBasis { get; set; }
    }
}
