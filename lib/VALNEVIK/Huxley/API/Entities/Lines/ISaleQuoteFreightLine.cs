/*
 * Sale quote freight line that derives directly from ISaleLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleQuoteFreightLine : ISaleLineBase
    {
    }
}
