using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A superannuation contribution, worked out as a percentage of wages.</summary>
    public interface ISuperannuationPayrollCategory : IPayrollCategory
    {
        SuperannuationContributionBasis ContributionBasis { get; set; }
        decimal CalculationBasisPercentage { get; set; }
    }
}
