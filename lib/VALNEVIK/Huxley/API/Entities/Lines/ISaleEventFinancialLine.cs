/*
 * Memberless base for the sale event item, miscellaneous and professional lines.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventFinancialLine : ISaleLineBase
    {
    }
}
