using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Employees' payroll details; an employee gets details when first linked to a category.</summary>
    public class EmployeePayrollDetailsService : IIntEmployeePayrollDetailsService
    {
        private readonly CompanyFileDatabase _database;

        public EmployeePayrollDetailsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IBasicPayrollCategoryRef GetNewBasicPayrollCategoryRefVO(int payrollCategoryId, PayrollCategoryType payrollCategoryType)
        {
            return new BasicPayrollCategoryRef { PayrollCategoryId = payrollCategoryId, PayrollCategoryType = payrollCategoryType };
        }

        /// <summary>Takes the category off the removed employees' details and puts it on the added employees'.</summary>
        public void UpdateEmployeesWithPayrollDetailLine(IBasicPayrollCategoryRef payrollCategory, List<int> employeesToRemove, List<int> employeesToAdd)
        {
            var table = _database.Table<EmployeePayrollDetails>();
            foreach (var details in table.Where(d => employeesToRemove.Contains(d.EmployeeId)))
            {
                details.PayrollCategoryIds.Remove(payrollCategory.PayrollCategoryId);
                details.UserDefinedPayrollCategoryIds.Remove(payrollCategory.PayrollCategoryId);
            }
            foreach (var employeeId in employeesToAdd)
            {
                var details = table.FirstOrDefault(d => d.EmployeeId == employeeId);
                if (details == null)
                {
                    details = new EmployeePayrollDetails { Id = _database.NextId<EmployeePayrollDetails>(), EmployeeId = employeeId };
                    table.Add(details);
                }
                if (!details.PayrollCategoryIds.Contains(payrollCategory.PayrollCategoryId))
                {
                    details.PayrollCategoryIds.Add(payrollCategory.PayrollCategoryId);
                }
                if (payrollCategory.IsUserDefined && !details.UserDefinedPayrollCategoryIds.Contains(payrollCategory.PayrollCategoryId))
                {
                    details.UserDefinedPayrollCategoryIds.Add(payrollCategory.PayrollCategoryId);
                }
            }
            _database.Save();
        }
    }
}
