/*
 * Freight sale line that derives straight from ISaleLineBase, not from the financial line.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventFreightLine : ISaleLineBase
    {
    }
}
