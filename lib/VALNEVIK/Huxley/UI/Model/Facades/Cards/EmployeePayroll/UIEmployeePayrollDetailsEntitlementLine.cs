/*
 * Facade for a standard pay line of a built-in entitlement category. ToUIObject builds it when
 * IsUserDefined is false, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsEntitlementLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsEntitlementLine>
    {
        public UIEmployeePayrollDetailsEntitlementLine()
        {
        }

        public UIEmployeePayrollDetailsEntitlementLine(IEmployeePayrollDetailsEntitlementLine line) : base(line)
        {
        }
    }
}
