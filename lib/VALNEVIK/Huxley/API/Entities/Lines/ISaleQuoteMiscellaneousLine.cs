/*
 * Sale quote miscellaneous line, told apart by its type.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleQuoteMiscellaneousLine : ISaleQuoteFinancialLine
    {
    }
}
