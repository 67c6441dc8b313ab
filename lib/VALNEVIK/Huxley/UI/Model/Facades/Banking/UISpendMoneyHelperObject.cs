using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>What a payment started from another screen is made of, with its account, card, category and tax code read from the file.</summary>
    public class UISpendMoneyHelperObject : UIMoneyHelperObject<ISpendMoneyHelperObject>
    {
        public UISpendMoneyHelperObject()
        {
        }

        public UISpendMoneyHelperObject(ISpendMoneyHelperObject helperObject) : base(helperObject)
        {
        }
    }
}
