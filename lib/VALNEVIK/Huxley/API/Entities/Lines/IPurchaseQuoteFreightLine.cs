/*
 * Freight quote line that adds no members.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseQuoteFreightLine : IPurchaseQuoteFinancialLine
    {
    }
}
