/*
 * Sale-return settlement line applied to a sale order, which it names by int id.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISettleSaleReturnToSaleOrderLine : ISettleSaleReturnEventLineBase
    {
        int SaleOrderId { get; set; }
    }
}
