using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIGeneralAccountingEvent : UIEntity<IGeneralAccountingEvent>
    {
        public UIGeneralAccountingEvent()
        {
        }

        public UIGeneralAccountingEvent(IGeneralAccountingEvent businessObject) : base(businessObject)
        {
        }
    }
}
