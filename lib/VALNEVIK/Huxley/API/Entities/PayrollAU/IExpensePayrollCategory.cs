using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>
    /// An employer expense paid on top of wages (such as workers compensation): a percentage of a
    /// wages category, or a fixed amount for a period, up to an optional limit, with the
    /// liability owed on it kept in its payable account.
    /// </summary>
    public interface IExpensePayrollCategory : IPayrollCategory
    {
        int? PayableAccountId { get; set; }
        bool IsCalculationBasisPercentage { get; set; }
        decimal CalculationBasisPercentage { get; set; }
        int? CalculationBasisPayrollCategoryId { get; set; }
        decimal CalculationBasisAmount { get; set; }
        ExpenseCalculationBasisPeriod ExpenseCalculationBasisPeriod { get; set; }
        bool IsLimited { get; set; }
        decimal LimitPercentage { get; set; }
        int? LimitPayrollCategoryId { get; set; }
        decimal LimitAmount { get; set; }
        PayrollLimitBasisPeriod LimitPeriod { get; set; }
        List<int> ExemptPayrollCategoryIds { get; set; }
    }
}
