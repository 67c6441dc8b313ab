/*
 * Quote subtotal line that derives straight from IPurchaseLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseQuoteSubTotalLine : IPurchaseLineBase
    {
    }
}
