using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>An hourly wages line of the pay; when it pays leave, the entitlement the hours are taken from.</summary>
    public class UIEmployeePaymentTemplateHourlyWagesLine : UIEmployeePaymentTemplateFinancialAndHourlyLine
    {
        public UIEmployeePaymentTemplateHourlyWagesLine()
        {
        }

        public UIEmployeePaymentTemplateHourlyWagesLine(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }

        private IEmployeePaymentTemplateHourlyWagesLine Line => (IEmployeePaymentTemplateHourlyWagesLine)BusinessObject;

        public int HourlyWagesPayrollCategoryId => Line.HourlyWagesPayrollCategoryId;

        public int? EntitlementPayrollCategoryId => Line.EntitlementPayrollCategoryId;
    }
}
