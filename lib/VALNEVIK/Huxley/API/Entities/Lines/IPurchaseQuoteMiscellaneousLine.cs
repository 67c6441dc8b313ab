/*
 * Miscellaneous quote line, told apart by its type only.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseQuoteMiscellaneousLine : IPurchaseQuoteFinancialLine
    {
    }
}
