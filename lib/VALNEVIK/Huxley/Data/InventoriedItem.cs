/*
 * Stock settings of an inventoried item: a nullable minimum level for the reinventory alert, a
 * nullable default reorder quantity and its auto-build settings.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class InventoriedItem : IInventoriedItem
    {
        public double? MinimumLevelForReinventoryAlert { get; set; }
        public double? DefaultReorderQuantity { get; set; }
        public IItemAutoBuild ItemAutoBuild { get; set; }
    }
}
