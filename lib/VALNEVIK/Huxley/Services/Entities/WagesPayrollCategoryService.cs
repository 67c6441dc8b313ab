/*
 * Stores wages payroll categories through PayrollCategoryStoreService and adds the check that runs
 * before a category is changed. PreUpdateValidation starts from the usual Validate results. It
 * adds one error when the stored category is hourly, the changed one is a salary, and some
 * employee's payroll details list the category's id.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class WagesPayrollCategoryService : PayrollCategoryStoreService<IWagesPayrollCategory, WagesPayrollCategory>, IIntWagesPayrollCategoryService
    {
        public WagesPayrollCategoryService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>
        /// The rules a changed wages category must meet before it is stored; one employees are paid
        /// hourly by cannot become a salary.
        /// </summary>
        public IEnumerable<IValidationResult> PreUpdateValidation(IWagesPayrollCategory category)
        {
            var results = Validate(category).ToList();
            var stored = Records.FirstOrDefault(r => r.Id == category.Id);
            // Compares against the stored row, so a category with no stored row never gets this
            // error. Changing from salary to hourly is always allowed here.
            if (stored != null && stored.WageType == WagePayrollCategoryType.Hourly && category.WageType == WagePayrollCategoryType.Salary
                && Database.Table<EmployeePayrollDetails>().Any(d => d.PayrollCategoryIds.Contains(category.Id)))
            {
                results.Add(new ValidationResult(Severity.Error, nameof(category.WageType), "Employees are paid hourly by this category, so it cannot become a salary."));
            }
            return results;
        }
    }
}
