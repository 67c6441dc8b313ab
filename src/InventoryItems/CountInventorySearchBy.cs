/*
 * Two modes for an inventory count search: by item or by location.
 */
namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public enum CountInventorySearchBy
    {
        Item,
        Location
    }
}
