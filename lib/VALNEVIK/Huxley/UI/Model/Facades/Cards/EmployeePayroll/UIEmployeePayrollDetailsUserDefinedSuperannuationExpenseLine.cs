/*
 * Facade for a user-defined superannuation expense line. ToUIObject's default arm builds it
 * whenever IsUserDefined is true, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine>
    {
        public UIEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine()
        {
        }

        public UIEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine(IEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine line) : base(line)
        {
        }
    }
}
