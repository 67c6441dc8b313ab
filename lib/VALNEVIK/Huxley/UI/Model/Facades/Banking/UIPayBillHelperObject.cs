using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A payment to a supplier entered on one line of the bank register.</summary>
    public class UIPayBillHelperObject : UIPaymentHelperObject<IPayBillHelperObject>
    {
        public UIPayBillHelperObject()
        {
        }

        public UIPayBillHelperObject(IPayBillHelperObject helperObject) : base(helperObject)
        {
        }
    }
}
