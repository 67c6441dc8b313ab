using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A sale paid as it is made, entered on one line of the bank register: the customer, the account sold on, its job and tax code.</summary>
    public class UISaleHelperObject : UILineHelperObject<ISaleHelperObject>
    {
        public UISaleHelperObject()
        {
        }

        public UISaleHelperObject(ISaleHelperObject helperObject) : base(helperObject)
        {
        }
    }
}
