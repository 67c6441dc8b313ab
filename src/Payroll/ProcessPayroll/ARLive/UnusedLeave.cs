/*
 * Implements IUnUsedLeave by pairing a payroll category id with an employee payroll detail record
 * id, both set by the constructor.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class UnusedLeave : IUnUsedLeave
    {
        public UnusedLeave(int payrollCategoryId, int employeePayrollDetailRecordId)
        {
            PayrollCategoryId = payrollCategoryId;
            EmployeePayrollDetailRecordId = employeePayrollDetailRecordId;
        }

        public int PayrollCategoryId { get; set; }

        public int EmployeePayrollDetailRecordId { get; set; }
    }
}
