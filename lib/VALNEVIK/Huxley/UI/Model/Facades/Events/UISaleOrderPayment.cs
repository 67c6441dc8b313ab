using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A sale order entered on its screen, with the payment taken with it.</summary>
    public class UISaleOrderPayment : UISaleOrder
    {
        public UISaleOrderPayment()
        {
        }

        public UISaleOrderPayment(ISaleOrder businessObject) : base(businessObject)
        {
        }
    }
}
