using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>What a receipt started from another screen is made of, with its account, card, category and tax code read from the file.</summary>
    public class UIReceiveMoneyHelperObject : UIMoneyHelperObject<IReceiveMoneyHelperObject>
    {
        public UIReceiveMoneyHelperObject()
        {
        }

        public UIReceiveMoneyHelperObject(IReceiveMoneyHelperObject helperObject) : base(helperObject)
        {
        }
    }
}
