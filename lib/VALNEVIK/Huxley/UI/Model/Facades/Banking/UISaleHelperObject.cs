using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public class UISaleHelperObject : UIObject<ISaleHelperObject>
    {
        public UISaleHelperObject()
        {
        }

        public UISaleHelperObject(ISaleHelperObject helperObject) : base(helperObject)
        {
        }

        public decimal EventAmount => BusinessObject.EventAmount;
    }
}
