/*
 * Quote financial line that joins IPurchaseLineBase with the memberless IPurchaseQuoteLine.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseQuoteFinancialLine : IPurchaseLineBase, IPurchaseQuoteLine
    {
    }
}
