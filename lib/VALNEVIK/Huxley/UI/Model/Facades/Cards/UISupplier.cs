using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UISupplier : UIEntity<ISupplier>
    {
        public UISupplier()
        {
        }

        public UISupplier(ISupplier supplier) : base(supplier)
        {
        }

        private UISupplierBuyingDetails _buyingDetails;
        private UIPaymentDetails _paymentDetails;
        private UIPaymentDetails _refundDetails;

        public UISupplierBuyingDetails BuyingDetails => _buyingDetails ?? (_buyingDetails = BuildUIObject<ISupplierBuyingDetails, UISupplierBuyingDetails>(BusinessObject?.BuyingDetails));

        public UIPaymentDetails PaymentDetails => _paymentDetails ?? (_paymentDetails = BuildUIObject<IPaymentDetails, UIPaymentDetails>(BusinessObject?.PaymentDetails));

        public UIPaymentDetails RefundDetails => _refundDetails ?? (_refundDetails = BuildUIObject<IPaymentDetails, UIPaymentDetails>(BusinessObject?.RefundDetails));

        /// <summary>The card's address at the given place (1 to 5); null when it has none there.</summary>
        public IAddress GetCardAddressByIndex(int index)
        {
            IAddress address;
            return BusinessObject.Addresses != null && BusinessObject.Addresses.TryGetValue(index, out address) ? address : null;
        }
    }
}
