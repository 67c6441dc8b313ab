/*
 * Sale order subtotal line, derived straight from ISaleLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleOrderSubTotalLine : ISaleLineBase
    {
    }
}
