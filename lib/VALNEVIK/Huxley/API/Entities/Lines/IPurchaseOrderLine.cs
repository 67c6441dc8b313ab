/*
 * Base for purchase order lines that adds nothing to IPurchaseLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderLine : IPurchaseLineBase
    {
    }
}
