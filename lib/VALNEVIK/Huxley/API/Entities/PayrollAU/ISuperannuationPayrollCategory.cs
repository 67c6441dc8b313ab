using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>
    /// A superannuation contribution: a percentage of a wages category (above a monthly threshold,
    /// less an exclusion) or an amount a period, up to an optional limit, not on the exempt categories.
    /// </summary>
    public interface ISuperannuationPayrollCategory : IPayrollCategory
    {
        SuperannuationContributionBasis ContributionBasis { get; set; }
        SuperannuationCalculationBasis CalculationBasis { get; set; }
        decimal CalculationBasisPercentage { get; set; }
        int? CalculationBasisPayrollCategoryId { get; set; }
        decimal CalculationBasisAmount { get; set; }
        SuperannuationCalculationBasisPeriod SuperCalculationBasisPeriod { get; set; }
        decimal Exclusion { get; set; }
        decimal Threshold { get; set; }
        bool PrintOnPayAdvice { get; set; }
        bool IsLimited { get; set; }
        decimal LimitPercentage { get; set; }
        int? LimitPayrollCategoryId { get; set; }
        decimal LimitAmount { get; set; }
        SuperLimitBasisPeriod SuperLimitPeriod { get; set; }
        List<int> ExemptPayrollCategoryIds { get; set; }
    }
}
