/*
 * Sale subtotal line with no members, derived directly from ISaleLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventSubTotalLine : ISaleLineBase
    {
    }
}
