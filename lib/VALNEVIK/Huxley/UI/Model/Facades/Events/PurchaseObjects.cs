using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The purchase a line applied to a supplier's order or bill stands for, read from the file.</summary>
    internal static class PurchaseObjects
    {
        /// <summary>The order or bill as a facade in the context; null when the file no longer has it.</summary>
        public static IUIEntity Load(IUIContext context, int purchaseId, bool isOrder)
        {
            IUIEntity purchaseObject;
            if (isOrder)
            {
                IPurchaseOrder order;
                purchaseObject = context.TryGetReferenceObject(purchaseId, out order) ? new UIPurchaseOrder(order) : null;
            }
            else
            {
                IPurchaseEvent bill;
                purchaseObject = context.TryGetReferenceObject(purchaseId, out bill) ? new UIPurchaseEvent(bill) : null;
            }
            purchaseObject?.SetContext(context);
            return purchaseObject;
        }
    }
}
