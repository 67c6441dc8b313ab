using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    /// <summary>One employee's pay in the pay run, as the pay employee screen edits it.</summary>
    public class UIEmployeePaymentTemplate : UIObject<IEmployeePaymentTemplate>
    {
        public UIEmployeePaymentTemplate()
        {
        }

        public UIEmployeePaymentTemplate(IEmployeePaymentTemplate template) : base(template)
        {
        }
    }
}
