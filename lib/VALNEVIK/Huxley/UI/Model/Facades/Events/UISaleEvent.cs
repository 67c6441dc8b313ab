using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleEvent : UIEntity<ISaleEvent>
    {
        public UISaleEvent()
        {
        }

        public UISaleEvent(ISaleEvent businessObject) : base(businessObject)
        {
        }
    }
}
