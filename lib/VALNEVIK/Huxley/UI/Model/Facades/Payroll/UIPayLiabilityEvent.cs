using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UIPayLiabilityEvent : UIEntity<IPayLiabilityEvent>
    {
        public UIPayLiabilityEvent()
        {
        }

        public UIPayLiabilityEvent(IPayLiabilityEvent businessObject) : base(businessObject)
        {
        }
    }
}
