/*
 * Exposes a sale's payment options for editing, writing every change through to PaymentOptions and
 * raising a notification. The surcharge flag is shown as a 0/1 choice for the view rather than as
 * a bool.
 */
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIPaymentOptions : UIObject<PaymentOptions>
    {
        public UIPaymentOptions()
        {
        }

        public UIPaymentOptions(PaymentOptions options) : base(options)
        {
        }

        public int? OnlinePaymentMethod
        {
            get { return BusinessObject.OnlinePaymentMethod; }
            set { BusinessObject.OnlinePaymentMethod = value; OnPropertyChanged(nameof(OnlinePaymentMethod)); }
        }

        public bool CanApplyBPay
        {
            get { return BusinessObject.CanApplyBPay; }
            set { BusinessObject.CanApplyBPay = value; OnPropertyChanged(nameof(CanApplyBPay)); }
        }

        /// <summary>0 when the customer pays the card surcharge, 1 when the business absorbs it.</summary>
        public int PaymentSurchargeApplyTo
        {
            // Only CanApplySurcharge equal to false gives 1; otherwise the result is 0. Setting 0
            // stores true, and any other number stores false.
            get { return BusinessObject.CanApplySurcharge == false ? 1 : 0; }
            set { BusinessObject.CanApplySurcharge = value == 0; OnPropertyChanged(nameof(PaymentSurchargeApplyTo)); }
        }
    }
}
