/*
 * Payroll category for entitlements; the constructor fixes Type to Entitlements, the same kind
 * EmployeePayEntitlementLine sets on its lines.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>Leave that accrues.</summary>
    public class EntitlementPayrollCategory : PayrollCategory, IEntitlementPayrollCategory
    {
        public EntitlementPayrollCategory()
        {
            Type = PayrollCategoryType.Entitlements;
        }
    }
}
