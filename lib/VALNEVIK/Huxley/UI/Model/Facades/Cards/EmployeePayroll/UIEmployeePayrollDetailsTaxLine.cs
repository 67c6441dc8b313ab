/*
 * Facade for a tax standard pay line. ToUIObject builds it for every tax line, user-defined or
 * not, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsTaxLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsTaxLine>
    {
        public UIEmployeePayrollDetailsTaxLine()
        {
        }

        public UIEmployeePayrollDetailsTaxLine(IEmployeePayrollDetailsTaxLine line) : base(line)
        {
        }
    }
}
