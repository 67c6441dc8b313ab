using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UICashPaymentEvent : UIEntity<ICashPaymentEvent>
    {
        public UICashPaymentEvent()
        {
        }

        public UICashPaymentEvent(ICashPaymentEvent businessObject) : base(businessObject)
        {
        }
    }
}
