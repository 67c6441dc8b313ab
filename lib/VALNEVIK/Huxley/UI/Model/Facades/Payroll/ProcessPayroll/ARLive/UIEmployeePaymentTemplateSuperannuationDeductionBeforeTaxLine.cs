/*
 * Superannuation-before-tax line wrapper with no members of its own. UIEmployeePaymentTemplate
 * creates it for SuperannuationDeductionBeforeTax lines, and all behaviour comes from its
 * financial line base.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A superannuation line of the pay deducted before tax.</summary>
    public class UIEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine : UIEmployeePaymentTemplateFinancialLine
    {
        public UIEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine()
        {
        }

        public UIEmployeePaymentTemplateSuperannuationDeductionBeforeTaxLine(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }
    }
}
