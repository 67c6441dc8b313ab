using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public class UIReceivePaymentHelperObject : UIObject<IReceivePaymentHelperObject>
    {
        public UIReceivePaymentHelperObject()
        {
        }

        public UIReceivePaymentHelperObject(IReceivePaymentHelperObject helperObject) : base(helperObject)
        {
        }

        public decimal EventAmount => BusinessObject.EventAmount;
    }
}
