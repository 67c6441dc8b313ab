using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll
{
    public class UIEmployeePaymentEvent : UIEntity<IEmployeePaymentEvent>
    {
        public UIEmployeePaymentEvent()
        {
        }

        public UIEmployeePaymentEvent(IEmployeePaymentEvent businessObject) : base(businessObject)
        {
        }
    }
}
