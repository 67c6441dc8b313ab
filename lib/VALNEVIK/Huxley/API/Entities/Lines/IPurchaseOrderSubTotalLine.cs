/*
 * Order subtotal line that derives straight from IPurchaseLineBase, not from the financial line.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderSubTotalLine : IPurchaseLineBase
    {
    }
}
