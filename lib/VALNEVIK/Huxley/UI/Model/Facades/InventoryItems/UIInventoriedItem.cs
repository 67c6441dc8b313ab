/*
 * Lets the UI edit an item's inventory details, such as alert and reorder levels. Each setter
 * writes to the wrapped details and raises a change notice. The auto-build details are shown
 * through a cached facade that is kept in step with the record.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>How an item's stock is kept.</summary>
    public class UIInventoriedItem : UIObject<IInventoriedItem>
    {
        private UIItemAutoBuild _itemAutoBuild;

        public UIInventoriedItem()
        {
        }

        public UIInventoriedItem(IInventoriedItem inventoriedItem) : base(inventoriedItem)
        {
        }

        /// <summary>Whether the inventory details were started in this session rather than stored.</summary>
        public bool IsNew { get; set; }

        public double? MinimumLevelForReinventoryAlert
        {
            get { return BusinessObject.MinimumLevelForReinventoryAlert; }
            set { BusinessObject.MinimumLevelForReinventoryAlert = value; OnPropertyChanged(nameof(MinimumLevelForReinventoryAlert)); }
        }

        public double? DefaultReorderQuantity
        {
            get { return BusinessObject.DefaultReorderQuantity; }
            set { BusinessObject.DefaultReorderQuantity = value; OnPropertyChanged(nameof(DefaultReorderQuantity)); }
        }

        public UIItemAutoBuild ItemAutoBuild
        {
            // The facade is built on first read through BuildUIObject and then cached. The setter
            // replaces both the cache and the record's value, and null clears both.
            get { return _itemAutoBuild ?? (_itemAutoBuild = BuildUIObject<IItemAutoBuild, UIItemAutoBuild>(BusinessObject.ItemAutoBuild)); }
            set
            {
                _itemAutoBuild = value;
                BusinessObject.ItemAutoBuild = value?.BusinessObject;
                OnPropertyChanged(nameof(ItemAutoBuild));
            }
        }
    }
}
