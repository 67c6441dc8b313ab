using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>An employer expense line of the pay, worked out from the wages.</summary>
    public class UIEmployeePaymentTemplateExpenseLineGenerated : UIEmployeePaymentTemplateFinancialLine
    {
        public UIEmployeePaymentTemplateExpenseLineGenerated()
        {
        }

        public UIEmployeePaymentTemplateExpenseLineGenerated(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }
    }
}
