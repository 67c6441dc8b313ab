/*
 * Facade for a user-defined deduction standard pay line. ToUIObject builds it when a deduction
 * line has IsUserDefined true, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsUserDefinedDeductionLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsUserDefinedDeductionLine>
    {
        public UIEmployeePayrollDetailsUserDefinedDeductionLine()
        {
        }

        public UIEmployeePayrollDetailsUserDefinedDeductionLine(IEmployeePayrollDetailsUserDefinedDeductionLine line) : base(line)
        {
        }
    }
}
