using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIReceivePaymentEvent : UIEntity<IReceivePaymentEvent>
    {
        public UIReceivePaymentEvent()
        {
        }

        public UIReceivePaymentEvent(IReceivePaymentEvent businessObject) : base(businessObject)
        {
        }
    }
}
