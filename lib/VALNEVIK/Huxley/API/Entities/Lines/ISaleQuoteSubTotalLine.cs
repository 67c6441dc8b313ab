/*
 * Sale quote subtotal line, derived directly from ISaleLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleQuoteSubTotalLine : ISaleLineBase
    {
    }
}
