/*
 * Header line on a purchase order, a marker with no members.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseOrderHeaderLine : IPurchaseLineBase
    {
    }
}
