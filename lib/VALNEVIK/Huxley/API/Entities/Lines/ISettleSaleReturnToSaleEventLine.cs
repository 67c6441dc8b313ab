/*
 * Sale-return settlement line applied to a sale, which it names by int id.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISettleSaleReturnToSaleEventLine : ISettleSaleReturnEventLineBase
    {
        int SaleEventId { get; set; }
    }
}
