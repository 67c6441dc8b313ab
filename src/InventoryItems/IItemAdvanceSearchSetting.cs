/*
 * Settable text criteria for an advanced item search: description, primary supplier and
 * SuppItemNumber.
 */
namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public interface IItemAdvanceSearchSetting
    {
        string Description { get; set; }
        string PrimarySupplier { get; set; }
        string SuppItemNumber { get; set; }
    }
}
