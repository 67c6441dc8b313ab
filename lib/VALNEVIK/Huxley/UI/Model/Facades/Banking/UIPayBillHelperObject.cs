using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public class UIPayBillHelperObject : UIObject<IPayBillHelperObject>
    {
        public UIPayBillHelperObject()
        {
        }

        public UIPayBillHelperObject(IPayBillHelperObject helperObject) : base(helperObject)
        {
        }

        public decimal EventAmount => BusinessObject.EventAmount;
    }
}
