using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIReceiveRefundEvent : UIEntity<IReceiveRefundEvent>
    {
        public UIReceiveRefundEvent()
        {
        }

        public UIReceiveRefundEvent(IReceiveRefundEvent businessObject) : base(businessObject)
        {
        }
    }
}
