using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A customer's payment entered on one line of the bank register.</summary>
    public class UIReceivePaymentHelperObject : UIPaymentHelperObject<IReceivePaymentHelperObject>
    {
        public UIReceivePaymentHelperObject()
        {
        }

        public UIReceivePaymentHelperObject(IReceivePaymentHelperObject helperObject) : base(helperObject)
        {
        }
    }
}
