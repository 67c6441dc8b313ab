/*
 * Sale item line that adds a read-only unit amount plus a settable unit count and percent
 * discount.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISaleEventItemLine : ISaleEventFinancialLine
    {
        MutableAmount UnitAmount { get; }
        decimal UnitCount { get; set; }
        decimal PercentDiscount { get; set; }
    }
}
