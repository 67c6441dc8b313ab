/*
 * Professional order line with no members of its own.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderProfessionalLine : IPurchaseOrderFinancialLine
    {
    }
}
