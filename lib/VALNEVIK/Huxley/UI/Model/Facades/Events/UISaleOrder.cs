using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleOrder : UIEntity<ISaleOrder>
    {
        public UISaleOrder()
        {
        }

        public UISaleOrder(ISaleOrder businessObject) : base(businessObject)
        {
        }
    }
}
