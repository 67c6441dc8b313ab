/*
 * Exposes a payment method entity's description and type for editing. Each setter writes straight
 * through to the entity, then raises a change notification under its own property name, so bound
 * views refresh.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIPaymentMethod : UIEntity<IPaymentMethod>
    {
        public UIPaymentMethod()
        {
        }

        public UIPaymentMethod(IPaymentMethod paymentMethod) : base(paymentMethod)
        {
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set
            {
                BusinessObject.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public PaymentType MethodType
        {
            get { return BusinessObject.MethodType; }
            set { BusinessObject.MethodType = value; OnPropertyChanged(nameof(MethodType)); }
        }
    }
}
