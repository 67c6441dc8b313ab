/*
 * Sale quote line base that adds nothing to ISaleLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleQuoteLine : ISaleLineBase
    {
    }
}
