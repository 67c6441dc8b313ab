/*
 * Sale order header line, a marker with no members.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleOrderHeaderLine : ISaleLineBase
    {
    }
}
