/*
 * Miscellaneous order line, marked by type only.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderMiscellaneousLine : IPurchaseOrderFinancialLine
    {
    }
}
