/*
 * Customer card facade that adds payment and selling details to the card, each wrapped on first
 * read and kept in a field. Injecting a new business object clears both fields so they are rebuilt
 * from it. SetContext also passes the context to the payment details if they have been built.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A customer card: a card with selling details.</summary>
    public class UICustomer : UICard, IUIEntity<ICustomer>
    {
        private UICustomerSellingDetails _sellingDetails;
        private UIPaymentDetails _paymentDetails;

        public UICustomer()
        {
        }

        public UICustomer(ICustomer customer) : base(customer)
        {
        }

        ICustomer IUIObject<ICustomer>.BusinessObject => (ICustomer)BusinessObject;

        /// <summary>
        /// Passes null details when the wrapped card is not an ICustomer.
        /// </summary>
        public UIPaymentDetails PaymentDetails => _paymentDetails ?? (_paymentDetails = BuildUIObject<VALNEVIK.Huxley.API.ValueObjects.IPaymentDetails, UIPaymentDetails>((BusinessObject as ICustomer)?.PaymentDetails));

        /// <summary>
        /// Forwards to the card-typed override, so injecting by either route clears the kept
        /// details.
        /// </summary>
        void IUIObject<ICustomer>.InjectBusinessObject(ICustomer businessObject)
        {
            InjectBusinessObject(businessObject);
        }

        public override void InjectBusinessObject(ICard businessObject)
        {
            base.InjectBusinessObject(businessObject);
            _sellingDetails = null;
            _paymentDetails = null;
        }

        /// <summary>The context goes to the payment details kept too, which read the payment methods through it.</summary>
        public override void SetContext(IUIContext context)
        {
            base.SetContext(context);
            _paymentDetails?.SetContext(context);
        }

        public UICustomerSellingDetails SellingDetails => _sellingDetails ?? (_sellingDetails = BuildUIObject<ICustomerSellingDetails, UICustomerSellingDetails>((BusinessObject as ICustomer)?.SellingDetails));
    }
}
