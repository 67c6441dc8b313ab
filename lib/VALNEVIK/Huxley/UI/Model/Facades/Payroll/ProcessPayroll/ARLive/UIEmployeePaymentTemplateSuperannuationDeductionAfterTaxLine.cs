/*
 * Superannuation-after-tax line wrapper with no members of its own. UIEmployeePaymentTemplate
 * creates it for SuperannuationDeductionAfterTax lines, and all behaviour comes from its financial
 * line base.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A superannuation line of the pay deducted after tax.</summary>
    public class UIEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine : UIEmployeePaymentTemplateFinancialLine
    {
        public UIEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine()
        {
        }

        public UIEmployeePaymentTemplateSuperannuationDeductionAfterTaxLine(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }
    }
}
