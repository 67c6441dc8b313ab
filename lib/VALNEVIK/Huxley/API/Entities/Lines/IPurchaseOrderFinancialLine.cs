/*
 * Order financial line that joins IPurchaseLineBase and IPurchaseOrderLine, which itself extends
 * IPurchaseLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderFinancialLine : IPurchaseLineBase, IPurchaseOrderLine
    {
    }
}
