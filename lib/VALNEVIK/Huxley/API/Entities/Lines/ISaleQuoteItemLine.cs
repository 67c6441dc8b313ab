/*
 * Sale quote item line with nothing beyond its financial base.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleQuoteItemLine : ISaleQuoteFinancialLine
    {
    }
}
