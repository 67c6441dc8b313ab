/*
 * Supplies the count-inventory list, a set of item summary rows loaded on a background worker,
 * sorted by item number and announced through DataListLoaded when loading finishes. A search
 * filter is attached by subscribing to its PropertyChanged, so any change reloads the data. Filter
 * settings go to the session store, and only the search-by choice is read back when the filter is
 * rebuilt. The multi-location flag is computed once with a lazily created location lookup
 * controller. Decimal minimum and maximum values come from business rules into two public fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Base.Context;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomersAndSuppliers;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Container.API.Base;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    /// <summary>
    /// Class CountInventoryController
    /// </summary>
    public class CountInventoryController : BaseControllerBusinessObject<IPresentationInventoryService, ICountInventorySummary, UICountInventory>
    {
        /// <summary>
        /// The location controller
        /// </summary>
        private LocationLookupController _locationController;
        /// <summary>
        /// The curent filter
        /// </summary>
        private CountInventoryFilter _filter;
        /// <summary>
        /// Holding the delegate lets the same handler instance be detached from the previous
        /// filter.
        /// </summary>
        private PropertyChangedEventHandler FilterChanged;

        /// <summary>
        /// Whether the company has more than one location
        /// </summary>
        private bool? _multiLocation;

        /// <summary>
        /// Initializes a new instance of the <see cref="CountInventoryController" /> class.
        /// </summary>
        public CountInventoryController()
        {
            LoadDataOnBackgroundWorker = true;
            // OnDataListLoadCompleted is relayed as DataListLoaded so listeners can react after
            // the background load.
            OnDataListLoadCompleted += CountInventoryController_OnDataListLoadCompleted;
        }

        /// <summary>
		/// Occurs after the <see cref="IBaseController.DataList" /> has been (asynchronously) loaded.
		/// </summary>
        public event EventHandler DataListLoaded;

        /// <summary>
        /// Countinventories the controller on data list load completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void CountInventoryController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            if (DataListLoaded != null)
                DataListLoaded(sender, e);
        }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <value>The context.</value>
        private CountInventoryContext Context
        {
            // When the base context is not a CountInventoryContext, a new wrapper is built around
            // it on each access instead of being cached.
            get { return base.Context is CountInventoryContext ? base.Context as CountInventoryContext : new CountInventoryContext(base.Context);}
        }

        /// <summary>
        /// Gets a list of all the data objects associated with this controller.
        /// </summary>
        /// <returns>IEnumerable&lt;ICountInventorySummary&gt;.</returns>
        protected override IEnumerable<ICountInventorySummary> GetDataObjectList()
        {
            var container = Context.GetContainerObject();
            // Rows are ordered ascending by item number.
            return container.CountInventorySummary.OrderBy(a => a.ItemNumber);
        }

        /// <summary>
        /// Detaches from the old filter before attaching to the new one, so only the current filter
        /// triggers reloads; a null filter leaves no subscription.
        /// </summary>
        public void SetSearchFilter(CountInventoryFilter filter)
        {
            if (FilterChanged == null)
                FilterChanged = filter_PropertyChanged;

            if (_filter != null)
                _filter.PropertyChanged -= FilterChanged;

            _filter = filter;

            if (_filter != null)
                _filter.PropertyChanged += FilterChanged;


            _filter = filter;
        }

        private void filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the filter reloads the data through ResetData(true).
            ResetData(true);
        }

        /// <summary>
        /// countInvFilter must not be null because its SearchBy is read; the lists and flag are
        /// stored as given.
        /// </summary>
        public void SaveFilterSetting(CountInventoryFilter countInvFilter, IList<int> itemList, IList<int> locationList, bool includeZeroOnHandQty)
        {
            Context.SessionStore.SetObject(StoreKeys.FilterPreference, countInvFilter.SearchBy);
            Context.SessionStore.SetObject(StoreKeys.ItemFilter, itemList);
            Context.SessionStore.SetObject(StoreKeys.LocationFilter, locationList);
            Context.SessionStore.SetObject(StoreKeys.IncludeZeroOnHandQty, includeZeroOnHandQty);
        }

        /// <summary>
        /// With an entity id and parameters, SearchBy is copied from the first parameter when that
        /// is a filter. Otherwise it comes from the session, defaulting to Item. The result is then
        /// subscribed so its changes reload the list.
        /// </summary>
        public CountInventoryFilter RetrieveFilterSetting()
        {
            var filter = new CountInventoryFilter();
            if (EntInfo.Id != null && EntInfo.Parameters != null)
            {
                if (EntInfo.Parameters[0] is CountInventoryFilter)
                    filter.SearchBy = ((CountInventoryFilter)EntInfo.Parameters[0]).SearchBy;
            }
            else
                filter.SearchBy = Context.SessionStore.Get(StoreKeys.FilterPreference, CountInventorySearchBy.Item);
            SetSearchFilter(filter);
            return filter;
        }

        public bool MultiLocation
        {
            get
            {
                // Computed once and cached; single-location behaviour applies to every product
                // other than VALNEVIKBusinessSuite regardless of how many locations exist.
                if (_multiLocation == null)
                    _multiLocation = ProductCode == ProductCode.VALNEVIKBusinessSuite && GotMoreThanOneLocation();

                return (bool)_multiLocation;
            }
        }

        /// <summary>
        /// Creates the lookup controller once, bound to this context, and treats more than one
        /// DataList entry as multi-location.
        /// </summary>
        private bool GotMoreThanOneLocation()
        {
            if (_locationController == null)
            {
                _locationController = (LocationLookupController)Activator.CreateInstance(typeof(LocationLookupController));
                _locationController.InitializeController(Context);
            }

            return _locationController.DataList.Count > 1;
        }

        /// <summary>
        /// Sends each row's InventoriedAccountId, duplicates included, to the service and returns
        /// the service's list.
        /// </summary>
        public IList<int> CheckNewAccount(List<UICountInventory> list)
        {
            var lst = GetBusinessObjectList(list).Select(a => a.InventoriedAccountId).ToList();
            return ObjectService.CheckNewAccount(lst);
        }

        /// <summary>
        /// Sends each row's ItemId to the service in the same way.
        /// </summary>
        public IList<int> CheckNewItem(List<UICountInventory> list)
        {
            var lst = GetBusinessObjectList(list).Select(x=>x.ItemId).ToList();
            return  ObjectService.CheckNewItem(lst);
        }

        private IList<ICountInventorySummary> GetBusinessObjectList(IList<UICountInventory> ilist)
        {
            return ilist.Select(a => a.BusinessObject).ToList();
        }

        /// <summary>
        /// The extreme values mark that no rules have been loaded yet.
        /// </summary>
        public decimal _minValue = decimal.MinValue;
        public decimal _maxValue = decimal.MaxValue;
        
        /// <summary>
        /// Loads only while both fields still hold their extremes, so a later call for another
        /// property keeps the first values. If the context has no rules, a constructed
        /// UICountInventory loads them. Example: a DecimalMaxValue rule with first parameter "500"
        /// sets _maxValue to 500.
        /// </summary>
        public void LoadUIBusinessRules(string propertyName)
        {
            if(_minValue == decimal.MinValue && _maxValue == decimal.MaxValue)
            {
                var lstRules = Context.GetObjectRules(typeof(UICountInventory));
                if (lstRules == null || lstRules.Count() == 0)//No loaded rules, construct instance to load them
                {
                    var objConstruct = (UIObject)ConstructUIModel<ICountInventorySummary, UICountInventory>();
                    objConstruct.SetContext(Context);
                    lstRules = objConstruct.GetObjectRules();
                }

                var rule = lstRules.Where(x => x.ObjectType == typeof(UICountInventory) && x.PropertyName == propertyName && x.RuleTag == "CommonBusinessRules.DecimalMaxValue").FirstOrDefault();
                if (rule != null && rule.Parameters != null
                    && rule.Parameters.Count() > 0)//parameters
                {
                    decimal maxValue;
                    // A value that does not parse leaves the field at its extreme, so a later call
                    // tries again.
                    if (Decimal.TryParse(rule.Parameters.ElementAt(0).Value, out maxValue))
                        _maxValue = maxValue;
                }
                
                var minRule = lstRules.Where(x => x.ObjectType == typeof(UICountInventory) && x.PropertyName == propertyName && x.RuleTag == "CommonBusinessRules.DecimalMinValue").FirstOrDefault();
                if (minRule != null && minRule.Parameters != null
                    && minRule.Parameters.Count() > 0)//parameters
                {
                    decimal minValue;
                    if (Decimal.TryParse(minRule.Parameters.ElementAt(0).Value, out minValue))
                        _minValue = minValue;
                }
            }
        }
    }
}
