using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ARLive
{
    public class UIPaySuperannuationEvent : UIEntity<IPaySuperannuationEvent>
    {
        public UIPaySuperannuationEvent()
        {
        }

        public UIPaySuperannuationEvent(IPaySuperannuationEvent businessObject) : base(businessObject)
        {
        }
    }
}
