/*
 * Item quote line with no members, sitting under the quote financial line.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseQuoteItemLine : IPurchaseQuoteFinancialLine
    {
    }
}
