using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICustomer : UIEntity<ICustomer>
    {
        public UICustomer()
        {
        }

        public UICustomer(ICustomer customer) : base(customer)
        {
        }

        private UICustomerSellingDetails _sellingDetails;

        public UIPaymentDetails PaymentDetails => BuildUIObject<VALNEVIK.Huxley.API.ValueObjects.IPaymentDetails, UIPaymentDetails>(BusinessObject?.PaymentDetails);

        public UICustomerSellingDetails SellingDetails => _sellingDetails ?? (_sellingDetails = BuildUIObject<ICustomerSellingDetails, UICustomerSellingDetails>(BusinessObject?.SellingDetails));
    }
}
