/*
 * Backs the Move Item screen. It loads the move-item summaries from the inventory service on a
 * background worker, and when the list is reloaded it keeps location quantities the user edited.
 * It also supplies lookups the form needs: locations, the business rules used to highlight
 * location rows, and counts of active inventoried items and of locations. The location and lookup
 * services are created in OnAfterInitializedController, and the later query methods depend on
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.Attribute;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.API.Validation;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class MoveItemSummaryController : BaseControllerObjects<IPresentationInventoryService, IMoveItemSummary, UIMoveItemSummary>
    {
        public System.EventHandler OnAfterDataListIsInjected;

        /// <summary>
        /// Previous list whose dirty location quantities are carried into a reloaded list; set to
        /// null in Cleanup.
        /// </summary>
        private IEnumerable<UIMoveItemSummary> _oldDataList;

        private IPresentationLocationService _locationService;
        public IEnumerable<UIMoveItemSummary> OldDataList
        {
            get { return _oldDataList; }
        }

        private IPresentationLookupService _lookupService;

        public MoveItemSummaryController()
        {            
            // The data list is loaded off the UI thread.
            LoadDataOnBackgroundWorker = true;
        }

        /// <summary>
        /// If true allow moving of items that will bring item quantity on hand negative
        /// </summary>
        public bool AllowNegativeInventory
        {
            get
            {
                // Without company preferences, negative inventory is treated as not allowed.
                return this.CompanyPreferences == null ? false : this.CompanyPreferences.AllowNegativeInventory;
            }
        }

        protected override IEnumerable<IMoveItemSummary> GetDataObjectList()
        {
            return this.ObjectService.GetMoveItemList();
        }

        protected override void Cleanup()
        {
            this._oldDataList = null;
            base.Cleanup();
        }

        protected override void OnAfterInitializedController()
        {
            // Each service is created only when not yet set, so initializing again keeps the
            // existing instances. GetLocations, GetLocationCount and the service fallback in
            // GetActiveInventoriedItemCount need these fields to be set first.
            if (this._locationService == null)
            {
                this._locationService = Context.CreateService<IPresentationLocationService>(false);
            }

            if (this._lookupService == null)
                this._lookupService = Context.CreateService<IPresentationLookupService>(false);
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIMoveItemSummary, IMoveItemSummary> list)
        {
            // With this switch the items that have been changed in Move Item form we retain its values
            if (this._oldDataList != null)
            {
                // Items are matched by ItemId and locations by LocationId. Only an old location
                // marked dirty overrides the freshly loaded quantity, and an old item with no
                // locations is ignored.
                foreach (var newItem in list)
                {
                    var setItemChanged = false;
                    var newItemId = newItem.ItemId;
                    var oldItem = this._oldDataList.Where(l => l.ItemId == newItemId).FirstOrDefault();

                    if (oldItem != null && oldItem.LocationList.Count > 0)
                    {
                        foreach (var newLocation in newItem.LocationList)
                        {
                            var newLocationId = newLocation.LocationId;
                            var oldLocation = oldItem.LocationList.Where(l => l.LocationId == newLocationId).FirstOrDefault();

                            if (oldLocation != null)
                            {
                                if (oldLocation.IsDirty)
                                {
                                    // both locations exist and the old item quantity is different we will pick the old one
                                    newLocation.LocationQuantity = oldLocation.LocationQuantity;
                                    setItemChanged = true;
                                }
                            }
                        }
                    }


                    if (setItemChanged)
                    {
                        // OutOfBalance is recomputed only when a quantity was carried over: OnHand
                        // 10 with location quantities 4 and 3 gives 3. Items with nothing carried
                        // over keep the value they were loaded with.
                        newItem.OutOfBalance = newItem.OnHand - newItem.LocationList.ToList().Sum(l => l.LocationQuantity);
                    }
                }
            }
        }


        /// <summary>
        /// Loads active location markers inside the <see cref="UIMoveItemLocation"/> class to figure out 
        /// which location rows will need to be highlighted.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IUIBusinessRuleDescriptor> GetObjectRules()
        {
            var rows = this.Context.GetObjectRules(typeof(UIMoveItemLocation));

            // When the context has no rules registered for UIMoveItemLocation, a temporary model
            // instance is built and given the context so it can supply its own rules. The returned
            // sequence may still be empty.
            if (rows == null || rows.Count() == 0)
            {
                //Load data from this class because the marker constructor takes in a instance
                var record = (UIObject)ConstructUIModel<IMoveItemLocation, UIMoveItemLocation>();
                record.SetContext(this.Context);
                rows = record.GetObjectRules();
            }

            return rows;
        }

        public IEnumerable<ILocationSummary> GetLocations()
        {
            // _locationService is assigned only in OnAfterInitializedController, so this call
            // depends on that having run.
            return _locationService.GetLocationList();
        }

        public int GetActiveInventoriedItemCount()
        {
            IEnumerable<IItemLookup> items;

            // Tries the lookup cache first, then refreshes the cache and tries again, and only
            // after that queries the lookup service directly.
            if (!this.Context.TryGetLookupData<IItemLookup>(out items))
            {
                this.Context.RefreshLookupDataCache<IItemLookup>();
                if (!this.Context.TryGetLookupData<IItemLookup>(out items))
                    items = this._lookupService.GetAllItemLookups();
            }

            // Counts only items that are inventoried and not inactive.
            return items.Where(r => r.IsInventoried && !r.IsInactive).Count();
        }

        public int GetLocationCount()
        {
            // Each call queries the lookup service; the count is not cached.
            return this._lookupService.GetAllLocationLookups().Count();
        }
    }
}
