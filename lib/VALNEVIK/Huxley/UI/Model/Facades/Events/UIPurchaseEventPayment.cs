using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A purchase entered on its screen, with the payment its credit terms ask for.</summary>
    public class UIPurchaseEventPayment : UIPurchaseEvent
    {
        public UIPurchaseEventPayment()
        {
        }

        public UIPurchaseEventPayment(IPurchaseEvent businessObject) : base(businessObject)
        {
        }
    }
}
