/*
 * Facade for a user-defined before-tax superannuation deduction line. ToUIObject builds it when
 * such a line has IsUserDefined true, and it adds nothing to the shared line facade.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards.EmployeePayroll
{
    public class UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine : UIEmployeePayrollDetailsLine<IEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine>
    {
        public UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine()
        {
        }

        public UIEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine(IEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine line) : base(line)
        {
        }
    }
}
