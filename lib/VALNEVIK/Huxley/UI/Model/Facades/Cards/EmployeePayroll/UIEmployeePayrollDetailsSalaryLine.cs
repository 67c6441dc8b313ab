/*
 * Facade for a wages line that is not hourly. ToUIObject builds it when IsHourly is false, and it
 * adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsSalaryLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsSalaryLine>
    {
        public UIEmployeePayrollDetailsSalaryLine()
        {
        }

        public UIEmployeePayrollDetailsSalaryLine(IEmployeePayrollDetailsSalaryLine line) : base(line)
        {
        }
    }
}
