/*
 * Header line of a sale, a marker with no members.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventHeaderLine : ISaleLineBase
    {
    }
}
