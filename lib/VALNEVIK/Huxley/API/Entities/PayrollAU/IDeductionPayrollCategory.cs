using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>
    /// A deduction taken from an employee's pay: a percentage of a wages category, or a fixed amount
    /// for a period, up to an optional limit, and not taken from the exempt categories.
    /// </summary>
    public interface IDeductionPayrollCategory : IPayrollCategory
    {
        STPCategory Stp2Category { get; set; }
        bool IsCalculationBasisPercentage { get; set; }
        decimal CalculationBasisPercentage { get; set; }
        int? CalculationBasisPayrollCategoryId { get; set; }
        decimal CalculationBasisAmount { get; set; }
        DeductionCalculationBasisPeriod DeductionCalculationBasisPeriod { get; set; }
        bool IsLimited { get; set; }
        decimal LimitPercentage { get; set; }
        int? LimitPayrollCategoryId { get; set; }
        decimal LimitAmount { get; set; }
        PayrollLimitBasisPeriod LimitPeriod { get; set; }
        List<int> ExemptPayrollCategoryIds { get; set; }
    }
}
