/*
 * Sale order freight line that derives directly from ISaleLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleOrderFreightLine : ISaleLineBase
    {
    }
}
