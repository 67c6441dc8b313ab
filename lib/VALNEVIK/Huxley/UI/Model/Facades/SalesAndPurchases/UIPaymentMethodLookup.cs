/*
 * Shows a payment method's description as a read-only lookup value.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIPaymentMethodLookup : UIObject<IPaymentMethodLookup>
    {
        public UIPaymentMethodLookup()
        {
        }

        public UIPaymentMethodLookup(IPaymentMethodLookup lookup) : base(lookup)
        {
        }

        public string Description => BusinessObject.Description;
    }
}
