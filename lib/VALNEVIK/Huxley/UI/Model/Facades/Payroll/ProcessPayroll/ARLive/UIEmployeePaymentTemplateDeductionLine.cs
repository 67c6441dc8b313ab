/*
 * Deduction line wrapper with no members of its own. UIEmployeePaymentTemplate creates it for
 * Deduction lines, so only its type sets it apart.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A deduction line of the pay.</summary>
    public class UIEmployeePaymentTemplateDeductionLine : UIEmployeePaymentTemplateFinancialLine
    {
        public UIEmployeePaymentTemplateDeductionLine()
        {
        }

        public UIEmployeePaymentTemplateDeductionLine(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }
    }
}
