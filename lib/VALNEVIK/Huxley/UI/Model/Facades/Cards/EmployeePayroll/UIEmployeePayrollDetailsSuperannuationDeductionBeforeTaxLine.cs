/*
 * Facade for a standard pay line of a built-in before-tax superannuation deduction category.
 * ToUIObject builds it when IsUserDefined is false, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine>
    {
        public UIEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine()
        {
        }

        public UIEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine(IEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine line) : base(line)
        {
        }
    }
}
