using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employee's pay history for one payroll category in one payroll year: an amount for each month, July first.</summary>
    public interface IEmployeePayrollCategoryRegisters : IBusinessObject
    {
        int EmployeePayrollDetailsId { get; set; }
        int PayrollCategoryId { get; set; }
        int PayrollYear { get; set; }
        List<decimal> MonthAmounts { get; set; }
    }
}
