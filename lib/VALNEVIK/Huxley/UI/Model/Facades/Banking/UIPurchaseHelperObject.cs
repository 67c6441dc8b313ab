using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public class UIPurchaseHelperObject : UIObject<IPurchaseHelperObject>
    {
        public UIPurchaseHelperObject()
        {
        }

        public UIPurchaseHelperObject(IPurchaseHelperObject helperObject) : base(helperObject)
        {
        }

        public decimal EventAmount => BusinessObject.EventAmount;
    }
}
