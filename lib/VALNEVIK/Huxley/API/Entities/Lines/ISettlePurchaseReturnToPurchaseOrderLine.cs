/*
 * Purchase-return settlement line applied to a purchase order, which it names by int id.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISettlePurchaseReturnToPurchaseOrderLine : ISettlePurchaseReturnEventLineBase
    {
        int PurchaseOrderId { get; set; }
    }
}
