/*
 * Facade for a user-defined entitlement standard pay line. ToUIObject builds it when an
 * entitlement line has IsUserDefined true, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsUserDefinedEntitlementLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsUserDefinedEntitlementLine>
    {
        public UIEmployeePayrollDetailsUserDefinedEntitlementLine()
        {
        }

        public UIEmployeePayrollDetailsUserDefinedEntitlementLine(IEmployeePayrollDetailsUserDefinedEntitlementLine line) : base(line)
        {
        }
    }
}
