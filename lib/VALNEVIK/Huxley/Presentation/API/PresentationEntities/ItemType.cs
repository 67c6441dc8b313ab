/*
 * Purchased aliases Bought at 2, so Inventoried is 3; Unknown is -1.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum ItemType
    {
        AllItems,
        Sold,
        Bought,
        Purchased = Bought,
        Inventoried,
        Unknown = -1
    }
}
