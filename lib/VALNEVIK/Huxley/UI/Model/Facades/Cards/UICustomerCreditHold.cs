using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>The credit limit and hold of a customer, as edited in the credit and hold window.</summary>
    public class UICustomerCreditHold : UICustomerSellingDetails
    {
        public UICustomerCreditHold()
        {
        }

        public UICustomerCreditHold(ICustomerSellingDetails sellingDetails) : base(sellingDetails)
        {
        }
    }
}
