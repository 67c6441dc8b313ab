using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A wages line of the pay: hours and an amount.</summary>
    public class UIEmployeePaymentTemplateFinancialAndHourlyLine : UIEmployeePaymentTemplateFinancialLine
    {
        public UIEmployeePaymentTemplateFinancialAndHourlyLine()
        {
        }

        public UIEmployeePaymentTemplateFinancialAndHourlyLine(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }
    }
}
