using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A purchase paid as it is made, entered on one line of the bank register: the supplier, the account bought on, its job and tax code.</summary>
    public class UIPurchaseHelperObject : UILineHelperObject<IPurchaseHelperObject>
    {
        public UIPurchaseHelperObject()
        {
        }

        public UIPurchaseHelperObject(IPurchaseHelperObject helperObject) : base(helperObject)
        {
        }
    }
}
