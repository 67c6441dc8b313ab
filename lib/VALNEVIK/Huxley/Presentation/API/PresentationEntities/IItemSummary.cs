/*
 * Read-only item row whose IsSold, IsBought and IsInventoried flags are independent, matching
 * ItemType's Sold, Bought and Inventoried members.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface IItemSummary
    {
        int Id { get; }
        string ItemNumber { get; }
        string ItemName { get; }
        bool IsActive { get; }
        bool IsSold { get; }
        bool IsBought { get; }
        bool IsInventoried { get; }
    }
}
