/*
 * Hours of one entitlement category carried over into a given payroll year.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeePayrollDetailsEntitlementAccrual : IEmployeePayrollDetailsEntitlementAccrual
    {
        public int PayrollCategoryId { get; set; }
        public int PayrollYear { get; set; }
        public decimal CarriedOverHours { get; set; }
    }
}
