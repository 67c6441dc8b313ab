using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>An employer superannuation line of the pay, worked out from the wages.</summary>
    public class UIEmployeePaymentTemplateSuperannuationExpenseLineGenerated : UIEmployeePaymentTemplateFinancialLine
    {
        public UIEmployeePaymentTemplateSuperannuationExpenseLineGenerated()
        {
        }

        public UIEmployeePaymentTemplateSuperannuationExpenseLineGenerated(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }
    }
}
