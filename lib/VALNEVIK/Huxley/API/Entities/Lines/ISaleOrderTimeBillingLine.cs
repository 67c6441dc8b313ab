/*
 * Sale order time-billing line, a memberless financial subtype.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleOrderTimeBillingLine : ISaleOrderFinancialLine
    {
    }
}
