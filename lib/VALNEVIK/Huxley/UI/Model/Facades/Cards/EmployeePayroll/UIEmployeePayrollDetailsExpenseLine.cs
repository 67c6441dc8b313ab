/*
 * Facade for an expense standard pay line. ToUIObject builds it for every expense line,
 * user-defined or not, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsExpenseLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsExpenseLine>
    {
        public UIEmployeePayrollDetailsExpenseLine()
        {
        }

        public UIEmployeePayrollDetailsExpenseLine(IEmployeePayrollDetailsExpenseLine line) : base(line)
        {
        }
    }
}
