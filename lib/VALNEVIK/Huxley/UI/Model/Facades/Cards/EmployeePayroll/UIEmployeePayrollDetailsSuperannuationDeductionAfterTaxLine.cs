/*
 * Facade for a standard pay line of a built-in after-tax superannuation deduction category.
 * ToUIObject builds it when IsUserDefined is false, and it adds no members.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine>
    {
        public UIEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine()
        {
        }

        public UIEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine(IEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine line) : base(line)
        {
        }
    }
}
