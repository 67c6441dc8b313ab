using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>What an employee was paid under one payroll category in each month of a payroll year.</summary>
    public interface IEmployeePayrollCategoryRegisters : IBusinessObject
    {
        int CardId { get; set; }
        int PayrollCategoryId { get; set; }
        int PayrollYear { get; set; }
        IList<decimal> MonthAmounts { get; }
    }
}
