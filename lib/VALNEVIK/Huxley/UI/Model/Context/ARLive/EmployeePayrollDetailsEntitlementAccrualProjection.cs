/*
 * Holds one employee's entitlement accrual for a payroll category and year: the carried-over
 * amount and the as-of balance, all settable.
 */
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    public class EmployeePayrollDetailsEntitlementAccrualProjection : IEmployeePayrollDetailsEntitlementAccrualProjection
    {
        public int EmployeePayrollDetailsId { get; set; }
        public int EntitlementPayrollCategoryId { get; set; }
        public int PayrollYear { get; set; }
        public decimal CarryOver { get; set; }
        public decimal AsOfBalance { get; set; }
    }
}
