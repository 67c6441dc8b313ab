using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPayRefundEvent : UIEntity<IPayRefundEvent>
    {
        public UIPayRefundEvent()
        {
        }

        public UIPayRefundEvent(IPayRefundEvent businessObject) : base(businessObject)
        {
        }
    }
}
