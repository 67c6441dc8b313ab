/*
 * Supplier card facade that adds buying, payment and refund details. Each is wrapped on first read
 * and kept until a new business object is injected, which clears all three. BusinessObject is
 * hidden by an ISupplier-typed version, and the assigned currency is a plain property that starts
 * as a new UIAssignedCurrency.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A supplier card: a card with buying, payment and refund details.</summary>
    public class UISupplier : UICard, IUIEntity<ISupplier>
    {
        private UISupplierBuyingDetails _buyingDetails;
        private UIPaymentDetails _paymentDetails;
        private UIPaymentDetails _refundDetails;

        public UISupplier()
        {
        }

        public UISupplier(ISupplier supplier) : base(supplier)
        {
        }

        ISupplier IUIObject<ISupplier>.BusinessObject => (ISupplier)BusinessObject;

        void IUIObject<ISupplier>.InjectBusinessObject(ISupplier businessObject)
        {
            InjectBusinessObject(businessObject);
        }

        public override void InjectBusinessObject(ICard businessObject)
        {
            base.InjectBusinessObject(businessObject);
            _buyingDetails = null;
            _paymentDetails = null;
            _refundDetails = null;
        }

        private ISupplier Supplier => BusinessObject as ISupplier;

        /// <summary>
        /// Casts on read, so code holding a UISupplier sees the supplier type directly; reading it
        /// throws when the card is not an ISupplier.
        /// </summary>
        public new ISupplier BusinessObject => (ISupplier)base.BusinessObject;

        public UISupplierBuyingDetails BuyingDetails => _buyingDetails ?? (_buyingDetails = BuildUIObject<ISupplierBuyingDetails, UISupplierBuyingDetails>(Supplier?.BuyingDetails));

        public UIPaymentDetails PaymentDetails => _paymentDetails ?? (_paymentDetails = BuildUIObject<IPaymentDetails, UIPaymentDetails>(Supplier?.PaymentDetails));

        /// <summary>The currency the supplier is dealt with in.</summary>
        public UIAssignedCurrency AssignedCurrency { get; set; } = new UIAssignedCurrency();

        /// <summary>
        /// Refunds and payments are wrapped separately, from the supplier's refund details and
        /// payment details.
        /// </summary>
        public UIPaymentDetails RefundDetails => _refundDetails ?? (_refundDetails = BuildUIObject<IPaymentDetails, UIPaymentDetails>(Supplier?.RefundDetails));
    }
}
