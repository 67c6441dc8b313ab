/*
 * Pay history registers: GetNewItem makes a register from a given one for a payroll details id,
 * and Update hands a register back instead of returning nothing.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>Employees' pay history, by payroll category and month.</summary>
    public interface IIntEmployeePayrollCategoryRegistersService : IBusinessObjectService<IEmployeePayrollCategoryRegisters>
    {
        IEmployeePayrollCategoryRegisters GetNewItem(IEmployeePayrollCategoryRegisters register, int employeePayrollDetailsId);
        IEmployeePayrollCategoryRegisters Update(IEmployeePayrollCategoryRegisters register);
    }
}
