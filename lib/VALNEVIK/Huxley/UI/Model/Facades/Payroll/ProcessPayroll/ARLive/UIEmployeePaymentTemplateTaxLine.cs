/*
 * Tax line wrapper adding nothing to its financial line base. UIEmployeePaymentTemplate creates it
 * for lines whose category type is Tax.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A tax line of the pay.</summary>
    public class UIEmployeePaymentTemplateTaxLine : UIEmployeePaymentTemplateFinancialLine
    {
        public UIEmployeePaymentTemplateTaxLine()
        {
        }

        public UIEmployeePaymentTemplateTaxLine(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }
    }
}
