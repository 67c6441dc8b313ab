/*
 * Sale quote time-billing line with no members, sitting under the financial line.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleQuoteTimeBillingLine : ISaleQuoteFinancialLine
    {
    }
}
