/*
 * Purchase-return settlement line applied to a purchase, which it names by int id.
 */
namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface ISettlePurchaseReturnToPurchaseEventLine : ISettlePurchaseReturnEventLineBase
    {
        int PurchaseEventId { get; set; }
    }
}
