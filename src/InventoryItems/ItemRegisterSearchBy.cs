/*
 * Item register scope: all items or one single item.
 */
namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public enum ItemRegisterSearchBy
    {
        AllItems,
        SingleItem
    }
}
