/*
 * Sale order line base that adds nothing to ISaleLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleOrderLine : ISaleLineBase
    {
    }
}
