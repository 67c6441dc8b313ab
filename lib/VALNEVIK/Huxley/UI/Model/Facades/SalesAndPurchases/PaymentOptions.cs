namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    /// <summary>How a sale may be paid online: the online payment method, BPAY, and whether a card surcharge applies.</summary>
    public class PaymentOptions
    {
        public int? OnlinePaymentMethod { get; set; }
        public bool CanApplyBPay { get; set; }
        public bool? CanApplySurcharge { get; set; }
    }
}
