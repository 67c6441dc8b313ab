using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A sale invoice entered on its screen, with the payment taken with it.</summary>
    public class UISaleEventPayment : UISaleEvent
    {
        public UISaleEventPayment()
        {
        }

        public UISaleEventPayment(ISaleEvent businessObject) : base(businessObject)
        {
        }
    }
}
