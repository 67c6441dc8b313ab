using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>
    /// Leave an employee accrues: a percentage of the hours of a category or group, or entered hours
    /// a period; taken as the linked wages categories; not accrued on exempt categories.
    /// </summary>
    public interface IEntitlementPayrollCategory : IPayrollCategory
    {
        EntitlementCalculationBasisPayrollCategory CalculationBasisPayrollCategory { get; set; }
        decimal CalculationBasisPercentage { get; set; }
        decimal CalculationBasisAmount { get; set; }
        PayrollLimitBasisPeriod CalculationBasisPeriod { get; set; }
        bool CarryRemainingLeaveOver { get; set; }
        List<int> LinkedWagesCategoryIds { get; set; }
        List<int> ExemptPayrollCategoryIds { get; set; }
    }
}
