/*
 * Memberless base for the sale quote item, miscellaneous, professional and time-billing lines.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleQuoteFinancialLine : ISaleLineBase
    {
    }
}
