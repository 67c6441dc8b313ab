/*
 * Stores per-employee payroll category registers, which hold a category's month amounts for one
 * payroll year. Besides the base store operations, it can make an unsaved register for other
 * payroll details from an existing one, and it updates through the base UpdateItem.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class EmployeePayrollCategoryRegistersService : StoreService<IEmployeePayrollCategoryRegisters, EmployeePayrollCategoryRegisters>, IIntEmployeePayrollCategoryRegistersService
    {
        public EmployeePayrollCategoryRegistersService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>A new register with the amounts of the given one, for the payroll details of that id.</summary>
        public IEmployeePayrollCategoryRegisters GetNewItem(IEmployeePayrollCategoryRegisters register, int employeePayrollDetailsId)
        {
            // The id is not carried over, so the result is a new record. Only the owning details
            // id differs from the register given.
            return new EmployeePayrollCategoryRegisters
            {
                EmployeePayrollDetailsId = employeePayrollDetailsId,
                PayrollCategoryId = register.PayrollCategoryId,
                PayrollYear = register.PayrollYear,
                MonthAmounts = register.MonthAmounts,
            };
        }

        public IEmployeePayrollCategoryRegisters Update(IEmployeePayrollCategoryRegisters register) => UpdateItem(register);
    }
}
