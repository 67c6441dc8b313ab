/*
 * Subtotal purchase line with no members, derived directly from IPurchaseLineBase.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPurchaseEventSubTotalLine : IPurchaseLineBase
    {
    }
}
