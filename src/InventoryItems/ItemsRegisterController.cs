/*
 * Drives the item register view. It loads register rows for the date range and item held in an
 * ItemRegisterFilter, reloads whenever that filter raises PropertyChanged, and for a single item
 * recomputes the running on-hand quantity and current value row by row. RetrieveFilterSetting
 * builds the filter from navigation parameters or saved session values and attaches it through
 * SetSearchFilter, and SaveFilterSetting writes it back to the session store. A company purge date
 * decides whether the recomputed balances are shown or blanked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Controllers.Utils.Items;
using VALNEVIK.Huxley.API.ComponentServices.API;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class ItemsRegisterController : BaseControllerBusinessObject<IPresentationInventoryService, IItemRegisterSummary, UIItemRegisterSummary>
    {
        #region Field
        private ItemRegisterFilter _filter;
        /// <summary>
        /// Kept in a field so the same delegate instance is added to and removed from each filter.
        /// </summary>
        private PropertyChangedEventHandler FilterChanged;
        #endregion

        #region Constructor

        public ItemsRegisterController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        #endregion

        #region Properties

        public new ItemRegisterContext Context
        {
            // When the base context is not an ItemRegisterContext, each read wraps it in a new
            // ItemRegisterContext.
            get { return (base.Context as ItemRegisterContext) ?? new ItemRegisterContext(base.Context); }
        }
        #endregion

        #region Protected Methods

        protected override IEnumerable<IItemRegisterSummary> GetDataObjectList()
        {
            // No filter, or a single-item search with no item chosen, gives an empty list without
            // calling the context.
            if (_filter == null || (_filter.ItemObject == null && _filter.SearchBy == ItemRegisterSearchBy.SingleItem))
                return new List<IItemRegisterSummary>(); 
            
            // The end date is stretched to the end of that day so that rows later on the ToDate
            // are included.
            var itemRegisterList = Context.GetItemRegisterList(_filter.FromDate, DateUtility.GetEndOfDay(_filter.ToDate), _filter.ItemId);
            var returnList = itemRegisterList.ItemRegisterList.ToList();

            if (returnList.Any() && _filter.SearchBy == ItemRegisterSearchBy.SingleItem)
            {
                if (ValidatePurgeDateForSingleItem) //only show recalculated values when the date range does not start before the purge date
                {
                    var nonFinancialComponentCurrentValue = itemRegisterList.LastCurrentValue;
                    var nonFinancialComponenetAmount = 0M;
                    var nonFinancialComponentCurrentPhysicalQty = itemRegisterList.LastOnHandQuantity;
                    var nonFinancialComponentCurrentPhysicalQtyQty = 0D;

                    // Walks from the last row backwards. The last row gets the closing value and
                    // on-hand quantity as they are, and each earlier row gets the next row's
                    // balance minus that next row's Amount and Quantity. For example, with a
                    // closing value of 100 and a last-row amount of 30, the last row shows 100 and
                    // the row before it shows 70.
                    for (int i = returnList.Count() - 1; i > -1; i--)
                    {
                        returnList.ElementAt(i).CurrentValue = nonFinancialComponentCurrentValue - nonFinancialComponenetAmount;
                        returnList.ElementAt(i).OnHand = nonFinancialComponentCurrentPhysicalQty - nonFinancialComponentCurrentPhysicalQtyQty;

                        nonFinancialComponentCurrentValue = returnList.ElementAt(i).CurrentValue.Value;
                        nonFinancialComponentCurrentPhysicalQty = returnList.ElementAt(i).OnHand.Value;
                        nonFinancialComponenetAmount = returnList.ElementAt(i).Amount.Value;
                        nonFinancialComponentCurrentPhysicalQtyQty = returnList.ElementAt(i).Quantity.Value;
                    }
                }
                else
                {
                    // Balances are blanked rather than shown when the range starts before the
                    // purge date.
                    foreach (var row in returnList)
                    {
                        row.OnHand = null;
                        row.CurrentValue = null;
                    }
                }
            }

            return returnList;
        }

        protected override void Cleanup()
        {
            if (_filter != null)
            {
                _filter.PropertyChanged -= FilterChanged;
            }
            if (ViewController != null)
            {
                ViewController.Dispose();
            }
            base.Cleanup();
        }
        #endregion

        #region Public Methods
        public void SetSearchFilter(ItemRegisterFilter filter)
        {
            // Created once and reused, so the removal below targets the delegate that was added
            // earlier.
            if (FilterChanged == null)
                FilterChanged = _filter_PropertyChanged;
            if (_filter != null)
            {
                _filter.PropertyChanged -= FilterChanged;
            }
            _filter = filter;
            if (_filter != null)
            {
                _filter.PropertyChanged += FilterChanged;
            }
            _filter = filter;
        }

        #endregion

        #region Private Methods
        private void _filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any filter change, whether a date, the mode or the chosen item, reloads the register
            // data.
            ResetData();
        }

        public List<KeyValuePair<ItemRegisterSearchBy, string>> GetSearchByList()
        {
            return new List<KeyValuePair<ItemRegisterSearchBy, string>>()
            {
                new KeyValuePair<ItemRegisterSearchBy, string> (ItemRegisterSearchBy.AllItems, 
                    ItemRegisterSearchBy.AllItems.GetLocalisedText(ProductProfile)),
                new KeyValuePair<ItemRegisterSearchBy, string> (ItemRegisterSearchBy.SingleItem, 
                    ItemRegisterSearchBy.SingleItem.GetLocalisedText(ProductProfile))
            };
        }

        public void SaveFilterSetting(ItemRegisterFilter ItemRegFilter)
        {
            Context.SessionStore.SetDateTime(StoreKeys.ItemRegister_ToDate, ItemRegFilter.ToDate);
            Context.SessionStore.SetDateTime(StoreKeys.ItemRegister_FromDate, ItemRegFilter.FromDate);
            Context.SessionStore.SetObject(StoreKeys.ItemRegister_SearchBy, ItemRegFilter.SearchBy);
            // ItemObject is not stored; RetrieveFilterSetting rebuilds it from this id.
            Context.SessionStore.SetInt(StoreKeys.ItemRegister_Item, ItemRegFilter.Item);
        }

        public ItemRegisterFilter RetrieveFilterSetting()
        {
            var filter = new ItemRegisterFilter();

            filter.ToDate = Context.SessionStore.GetDateTime(StoreKeys.ItemRegister_ToDate, DateUtility.TodayForClient());
            filter.FromDate = Context.SessionStore.GetDateTime(StoreKeys.ItemRegister_FromDate, DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient()));

            if (EntInfo.Id != null)
            {
                if (EntInfo.Parameters != null)
                {
                    // With an entity id, the first parameter is either another filter to copy the
                    // mode and item from, or a DateTime taken as the end date for a single-item
                    // search of that entity.
                    if (EntInfo.Parameters[0] is ItemRegisterFilter)
                    {
                        filter.SearchBy = ((ItemRegisterFilter)EntInfo.Parameters[0]).SearchBy;
                        filter.Item = ((ItemRegisterFilter)EntInfo.Parameters[0]).Item;
                    }
                    else
                    {
                        var dateTo = (DateTime)EntInfo.Parameters[0];
                        filter.SearchBy = ItemRegisterSearchBy.SingleItem;
                        filter.Item = (int)EntInfo.Id;
                        filter.ToDate = dateTo;
                        // An optional second DateTime parameter gives the start date. Otherwise
                        // the range starts on the first of the end date's month, so an end date in
                        // mid-month searches from day 1 of that month.
                        if (EntInfo.Parameters.Count() > 1)
                        {
                            if(EntInfo.Parameters[1] is DateTime)
                                filter.FromDate = (DateTime)EntInfo.Parameters[1];
                            else
                                filter.FromDate = new DateTime(dateTo.Year, dateTo.Month, 1);
                        }
                        else
                            filter.FromDate = new DateTime(dateTo.Year, dateTo.Month, 1);
                    }
                }
            }
            else
            {
                // Without an entity id, the mode and item come from the session, defaulting to all
                // items and item 0.
                filter.SearchBy = Context.SessionStore.Get<ItemRegisterSearchBy>(StoreKeys.ItemRegister_SearchBy
                                                                                 , ItemRegisterSearchBy.AllItems);
                filter.Item = Context.SessionStore.GetInt(StoreKeys.ItemRegister_Item, 0);
            }
            if (filter.Item != 0 && filter.SearchBy == ItemRegisterSearchBy.SingleItem)
            {
                filter.ItemObject = ItemExtensionMethods.GetItemByID(this, filter.Item);
                if (filter.ItemObject == null)
                {
                    // A saved or passed item id that no longer resolves to an item is reported as
                    // a deleted record.
                    throw new HuxleyUIException(UIExceptionCode.RecordDeleted);
                }
            }
            // Subscribing happens last, so the setter calls above trigger no reloads while the
            // filter is being built.
            SetSearchFilter(filter);
            return filter;
        }

        public bool ValidatePurgeDateForSingleItem
        {
            get
            {
                IUICompanySettings settings = CompanySettings;
                // Returns false only for a single-item search when the company has a purge date
                // and FromDate is earlier than it. A range starting on or after the purge date, or
                // any all-items search, passes.
                DateTime? FromDate = new DateTime?( _filter.FromDate);
                if (_filter.SearchBy == ItemRegisterSearchBy.SingleItem)
                {
                    if (settings.PurgeDate.HasValue 
                        && (FromDate < settings.PurgeDate))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion
    }
}
