using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A purchase entered on its screen, with the payment its credit terms ask for.</summary>
    public class UIPurchaseOrderPayment : UIPurchaseOrder
    {
        public UIPurchaseOrderPayment()
        {
        }

        public UIPurchaseOrderPayment(IPurchaseOrder businessObject) : base(businessObject)
        {
        }
    }
}
