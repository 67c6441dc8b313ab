/*
 * Facade for a built-in superannuation expense line. ToUIObject's default arm builds it when
 * IsUserDefined is false, so lines of any unlisted category type also land here.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsSuperannuationExpenseLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsSuperannuationExpenseLine>
    {
        public UIEmployeePayrollDetailsSuperannuationExpenseLine()
        {
        }

        public UIEmployeePayrollDetailsSuperannuationExpenseLine(IEmployeePayrollDetailsSuperannuationExpenseLine line) : base(line)
        {
        }
    }
}
