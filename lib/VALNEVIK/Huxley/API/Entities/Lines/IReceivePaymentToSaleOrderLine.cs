/*
 * Receive-payment line applied to a sale order, which it names by int id.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IReceivePaymentToSaleOrderLine : IReceivePaymentEventLineBase
    {
        int SaleOrderId { get; set; }
    }
}
