/*
 * Internal payroll details service. Besides the lookup by employee, it links a payroll category to
 * employees, builds entitlement accruals and calculated pay history for a payroll year, and hands
 * out a new line of each kind a payroll details record holds.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The payroll details of employees: how each is paid and the standard pay lines.</summary>
    public interface IIntEmployeePayrollDetailsService : IIntBusinessObjectService<IEmployeePayrollDetails>
    {
        IEmployeePayrollDetails GetEmployeePayrollDetailsByEmployee(int employeeId);
        IBasicPayrollCategoryRef GetNewBasicPayrollCategoryRefVO(int payrollCategoryId, PayrollCategoryType payrollCategoryType);
        /// <summary>
        /// Takes one id list of employees to drop the category line from and one to add it to, so
        /// both changes for one category go through a single call.
        /// </summary>
        void UpdateEmployeesWithPayrollDetailLine(IBasicPayrollCategoryRef payrollCategory, List<int> employeesToRemove, List<int> employeesToAdd);
        /// <summary>
        /// Both this and the pay history call take a payroll year, so accruals and history are
        /// asked for one year at a time.
        /// </summary>
        IEmployeePayrollDetailsEntitlementAccrual GetNewEntitlementAccrual(int payrollCategoryId, int payrollYear);
        IEnumerable<IEmployeePayrollCategoryRegisters> GetCalculatedPayHistory(int employeeId, int payrollYear);
        /// <summary>
        /// Each factory from here returns a new line of one kind; the user-defined variants are
        /// separate types from their standard counterparts.
        /// </summary>
        IEmployeePayrollDetailsSalaryLine GetNewSalaryLine();
        IEmployeePayrollDetailsHourlyLine GetNewHourlyLine();
        IEmployeePayrollDetailsTaxLine GetNewTaxLine();
        IEmployeePayrollDetailsDeductionLine GetNewDeductionLine();
        IEmployeePayrollDetailsUserDefinedDeductionLine GetNewUserDefinedDeductionLine();
        IEmployeePayrollDetailsExpenseLine GetNewExpenseLine();
        IEmployeePayrollDetailsEntitlementLine GetNewEntitlementLine();
        IEmployeePayrollDetailsUserDefinedEntitlementLine GetNewUserDefinedEntitlementLine();
        IEmployeePayrollDetailsSuperannuationExpenseLine GetNewSuperannuationExpenseLine();
        IEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine GetNewUserDefinedSuperannuationExpenseLine();
        IEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine GetNewSuperannuationDeductionBeforeTaxLine();
        IEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine GetNewUserDefinedSuperannuationDeductionBeforeTaxLine();
        IEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine GetNewSuperannuationDeductionAfterTaxLine();
        IEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine GetNewUserDefinedSuperannuationDeductionAfterTaxLine();
    }
}
