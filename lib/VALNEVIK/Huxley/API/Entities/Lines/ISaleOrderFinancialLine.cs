/*
 * Memberless base for the sale order item, miscellaneous, professional and time-billing lines.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleOrderFinancialLine : ISaleLineBase
    {
    }
}
