/*
 * Business object service for payroll details, adding a lookup that takes an employee id; the
 * internal variant declares the same lookup.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>Employees' payroll details, found by employee.</summary>
    public interface IEmployeePayrollDetailsService : IBusinessObjectService<IEmployeePayrollDetails>
    {
        IEmployeePayrollDetails GetEmployeePayrollDetailsByEmployee(int employeeId);
    }
}
