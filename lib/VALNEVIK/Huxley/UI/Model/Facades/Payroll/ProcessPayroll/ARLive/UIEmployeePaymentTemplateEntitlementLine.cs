using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>A leave line of the pay: the hours of leave accrued.</summary>
    public class UIEmployeePaymentTemplateEntitlementLine : UIEmployeePaymentTemplateLineBase
    {
        public UIEmployeePaymentTemplateEntitlementLine()
        {
        }

        public UIEmployeePaymentTemplateEntitlementLine(IEmployeePaymentTemplateLineBase line) : base(line)
        {
        }
    }
}
