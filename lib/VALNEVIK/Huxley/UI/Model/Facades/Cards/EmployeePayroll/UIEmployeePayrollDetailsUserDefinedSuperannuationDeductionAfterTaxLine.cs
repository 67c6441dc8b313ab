/*
 * Facade for a user-defined after-tax superannuation deduction line. ToUIObject builds it when
 * such a line has IsUserDefined true, and it adds nothing to the shared line facade.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine>
    {
        public UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine()
        {
        }

        public UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine(IEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine line) : base(line)
        {
        }
    }
}
