/*
 * Builds the item list grid for one item view. It asks the item list context for items matching
 * the display type and the three advanced-search values, drops inactive items unless ShowInactive
 * is set, filters by sold, bought or inventoried according to ItemDisplayType, and sorts by item
 * number. Data loads on a background worker. RefreshGridWithActiveStatus reloads the grid in
 * place, and ToggleActiveStatus flips an item's inactive flag through the item service before
 * resetting the data.
 */
using System.Linq;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Context;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class ItemListController : BaseControllerObjects<IPresentationInventoryService, IItemSummary, UIItemSummary>
    {
        private IItemAdvanceSearchSetting _itemAdvanceSearchSetting = new ItemAdvanceSearchSetting();
        
        public ItemListController()
        {
            LoadDataOnBackgroundWorker = true;
        }
        
        public ItemType ItemDisplayType { get; set; }

        public IItemAdvanceSearchSetting ItemAdvanceSearchSetting 
        {
            get { return _itemAdvanceSearchSetting; }
            set { _itemAdvanceSearchSetting = value;}
        }

        private IItemService ItemService
        {
            // Each read asks the context to create the service.
            get { return Context.CreateService<IItemService>(); }
        }

        private ItemListContext Context
        {
            // Null when the base context is not an ItemListContext.
            get { return base.Context as ItemListContext; }
        }

        protected override IEnumerable<IItemSummary> GetDataObjectList()
        {
            var itemList = Context.GetItemListContainer(ItemDisplayType, ItemAdvanceSearchSetting.Description,
                ItemAdvanceSearchSetting.PrimarySupplier, ItemAdvanceSearchSetting.SuppItemNumber).ItemList;

            if (!ShowInactive)
            {
                // Inside this branch ShowInactive is false, so the test keeps only items whose
                // IsActive is true.
                itemList = itemList.Where(l => l.IsActive == !ShowInactive);
            }

            switch (ItemDisplayType)
            {
                case ItemType.Sold: itemList = itemList.Where(l => l.IsSold).OrderBy(l => l.ItemNumber);
                    break;
                case ItemType.Bought: itemList = itemList.Where(l => l.IsBought).OrderBy(l => l.ItemNumber);
                    break;
                case ItemType.Inventoried: itemList = itemList.Where(l => l.IsInventoried).OrderBy(l => l.ItemNumber);
                    break;
                // Any other display type applies no type filter and only sorts.
                default: itemList = itemList.OrderBy(l => l.ItemNumber);
                    break;
            }
            
            return itemList;
        }

        public bool ShowInactive { get; set; }
        
        public void RefreshGridWithActiveStatus()
        {
            // Re-runs the whole query and filters, and hands the result to the grid's existing
            // list, for use after ShowInactive changes.
            DataList.ReloadItems(GetDataObjectList());
        }

        public void ToggleActiveStatus(UIItemSummary uiItemSummary)
        {
            
            if (uiItemSummary != null)
            {
                // The item is fetched from the service, so the update saves the stored record with
                // only its inactive flag flipped.
                var selectedItem = ItemService.GetItemById(uiItemSummary.Id);

                selectedItem.IsInactive = !selectedItem.IsInactive;
                ItemService.UpdateItem(selectedItem);

                ResetData();
            }
        }
    }
}
