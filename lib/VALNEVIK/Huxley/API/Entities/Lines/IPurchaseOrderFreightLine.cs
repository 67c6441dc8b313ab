/*
 * Freight order line that redeclares Amount with new, so the member used depends on the
 * reference's static type.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderFreightLine : IPurchaseOrderFinancialLine
    {
        new VALNEVIK.Huxley.API.Core.MutableAmount Amount { get; }
    }
}
