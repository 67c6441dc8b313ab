/*
 * Pay-bill line applied to a purchase order, which it names by int id.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPayBillToPurchaseOrderLine : IPayBillEventLineBase
    {
        int PurchaseOrderId { get; set; }
    }
}
