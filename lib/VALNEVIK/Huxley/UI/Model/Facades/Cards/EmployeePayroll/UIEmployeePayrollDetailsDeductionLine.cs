/*
 * Facade for a standard pay line of a built-in deduction category. ToUIObject builds it when
 * IsUserDefined is false, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsDeductionLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsDeductionLine>
    {
        public UIEmployeePayrollDetailsDeductionLine()
        {
        }

        public UIEmployeePayrollDetailsDeductionLine(IEmployeePayrollDetailsDeductionLine line) : base(line)
        {
        }
    }
}
