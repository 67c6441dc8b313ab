using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The payroll details of employees: the payroll categories each is paid by.</summary>
    public interface IIntEmployeePayrollDetailsService : IServiceBase
    {
        IBasicPayrollCategoryRef GetNewBasicPayrollCategoryRefVO(int payrollCategoryId, PayrollCategoryType payrollCategoryType);
        void UpdateEmployeesWithPayrollDetailLine(IBasicPayrollCategoryRef payrollCategory, List<int> employeesToRemove, List<int> employeesToAdd);
    }
}
