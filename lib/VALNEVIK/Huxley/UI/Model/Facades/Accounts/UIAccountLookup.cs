using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIAccountLookup : UIObject<IAccountLookup>
    {
        public UIAccountLookup()
        {
        }

        public UIAccountLookup(IAccountLookup businessObject) : base(businessObject)
        {
        }
    }
}
