using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An order placed with the supplier, posted only when the items are received as a bill.</summary>
    public class PurchaseOrder : Purchase, IPurchaseOrder
    {
    }
}
