/*
 * Item order line with a read-only unit count, unit amount and percent discount; Amount is
 * redeclared with new, so the member used depends on the reference's static type.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderItemLine : IPurchaseOrderFinancialLine
    {
        decimal UnitCount { get; }
        new VALNEVIK.Huxley.API.Core.MutableAmount Amount { get; }
        VALNEVIK.Huxley.API.Core.MutableAmount UnitAmount { get; }
        decimal PercentDiscount { get; }
    }
}
