/*
 * Sale order miscellaneous line, distinct by its type only.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleOrderMiscellaneousLine : ISaleOrderFinancialLine
    {
    }
}
