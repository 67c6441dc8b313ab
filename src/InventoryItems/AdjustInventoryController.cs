/*
 * Drives the screen for creating, loading, reversing and saving one inventory adjustment event.
 * The event comes from a container that the adjust-inventory context supplies, and the container
 * also carries the next event id, on-hand quantities and current values. When a new adjustment
 * starts from counted inventory rows, those rows become adjustment lines. After creation or load,
 * every line gets an item lookup fed from the container's dictionaries. The event id is cached in
 * a field, location handling depends on a lazily computed multi-location flag, and a successful
 * save resets the dirty state and remembers the date occurred for the next adjustment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Framework.Data;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.Model.Facades.Customers;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.API.Entities.Json;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Items;
using VALNEVIK.Huxley.UI.Model.Facades.Locations;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.BusinessEvents;
using VALNEVIK.Huxley.UI.Model.Facades.CustomersAndSuppliers;
using VALNEVIK.Huxley.UI.Model.Facades.OtherEntities;
using VALNEVIK.Huxley.UI.Model.Facades.SalesInvoices;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    public class AdjustInventoryController : BaseControllerEvent<IIntInventoryAdjustmentEventService, IInventoryAdjustmentEvent,
        UIInventoryAdjustmentEvent>
    {
        /// <summary>
        /// Stays 1 unless GotMoreThanOneLocation runs and replaces it with the primary location's
        /// id; SetDefaultLocationIfRequired and PrimaryLocation both read it.
        /// </summary>
        private int _singleLocationId = 1;
        /// <summary>
        /// Null means not yet computed; once set, it is kept for the controller's lifetime.
        /// </summary>
        private bool? _multiLocation;
        /// <summary>
        /// Cached event id; EventIdRead refills it from the service whenever it is null.
        /// </summary>
        private string _lastEventIdRead;

        private AdjustInventoryContext Context
        {
            get { return (AdjustInventoryContext)base.Context; }
        }

        public int InventoryAdjustmentEventLineCount { get; set; }

        /// <summary>
        /// Only a new adjustment opened from counted rows passes item ids to the context; every
        /// other case passes null ids.
        /// </summary>
        public override IInventoryAdjustmentEvent GetNewItem()
        {
            IEnumerable<int> itemIds = null;
            if (EntInfo.Mode == EditMode.New)
            {
                if (EntInfo.EntityType == typeof(UICountInventory))
                {
                    // Parameters[0] must be the list of counted rows, because the cast throws
                    // otherwise.
                    itemIds = ((IList<UICountInventory>)EntInfo.Parameters[0]).Select(c => c.ItemId).ToList();
                }

            }

            return Context.GetCompositeObjectNewContainer(itemIds).InventoryAdjustmentEvent;
        }

        /// <summary>
        /// Returns null when there is no id; otherwise it loads the reversal container in reversal
        /// mode and the stored container in all other modes.
        /// </summary>
        public override IInventoryAdjustmentEvent GetDataObject()
        {
            IAdjustInventoryContainer container;
            if (EntInfo.Id == null)
                return null;

            if (InReversalMode)
                container = Context.GetReversalContainerObjectById(Convert.ToInt32(EntInfo.Id));
            else
                container = Context.GetAdjustInventoryContainerObjectById(Convert.ToInt32(EntInfo.Id));
            if (container == null || container.InventoryAdjustmentEvent == null)
                throw new HuxleyUIException(UIExceptionCode.ObjectCannotBeLoaded);

            return container.InventoryAdjustmentEvent;
        }

        public bool ShowCategory
        {
            get { return CompanyPreferences != null && CompanyPreferences.TrackCategories; }
        }

        public bool MultiLocation
        {
            get
            {
                // Location data is only queried for that one product code. If this is first read
                // before DataRecord exists, false is cached and kept.
                if (_multiLocation == null)
                    _multiLocation = ProductCode == ProductCode.VALNEVIKBusinessSuite && GotMoreThanOneLocation();

                return (bool)_multiLocation;
            }
        }

        /// <summary>
        /// Returns false when there is no record or no location lookup data. As a side effect it
        /// stores the primary location's id, and First throws if no location is marked primary.
        /// </summary>
        private bool GotMoreThanOneLocation()
        {
            if (DataRecord == null)
                return false;

            IEnumerable<ILocationLookup> locationlst;
            bool gotLocation = Context.TryGetLookupData(out locationlst);
            if (!gotLocation)
                return false;

            var locationList = locationlst.ToList();
            _singleLocationId = locationList.First(x => x.IsPrimary).Id;

            return locationList.Count > 1;
        }

        /// <summary>
        /// In single-location mode every line is stamped with _singleLocationId; ToList is there so
        /// ForEach can be used.
        /// </summary>
        public void SetDefaultLocationIfRequired()
        {
            if (MultiLocation)
                return;

            DataRecord.Lines.ToList().ForEach(x => x.BusinessObject.LocationId = _singleLocationId);
        }

        /// <summary>
        /// The company preference switch takes priority; with a record present the container
        /// decides, and with no record the answer is true.
        /// </summary>
        public bool ChangeableTransactions
        {
            get
            {
                if (!CompanyPreferences.ChangeableTransactions) return false;
                if (DataRecord != null)
                    return Context.GetContainerObject().IsFinancialEditable;
                return true;
            }
        }

        public DateTime LastUsedDateOccurred
        {
            // Kept in session storage so the date carries over between adjustments; it defaults to
            // today for the client and is rewritten after each successful save.
            get { return SessionStore.GetDateTime(StoreKeys.LastInventoryDateOccurred, DateUtility.TodayForClient()); }
            set { SessionStore.SetDateTime(StoreKeys.LastInventoryDateOccurred, value); }
        }

        /// <summary>
        /// Fetched from the service on first read; after ResetEventId the next read fetches a fresh
        /// id.
        /// </summary>
        public string EventIdRead
        {
            get
            {
                if (_lastEventIdRead == null)
                    _lastEventIdRead = ((IInventoryAdjustmentEventService)ObjectService).GetNextEventId();
                return _lastEventIdRead;
            }  
        }

        /// <summary>
        /// Without a record it checks by EntInfo.Id, and the int cast throws if that id is null.
        /// </summary>
        public bool IsDataRecordReconciled
        {
            get
            {
                if (DataRecord != null)
                    return Context.GetContainerObject().IsBusinessEventReconciled;
                return this.IsBusinessEventReconciled((int)EntInfo.Id);
            }
        }

        public bool IsDirty
        {
            get
            {
                if (!IsDataRecordLoaded)
                    return false;

                return DataRecord.IsDirty;
            }
        }

        public IList FilterEditorList(IList<UIItemLookup> itemList)
        {
            if (itemList != null)
                return itemList.Where(x => x.BusinessObject.IsInventoried).ToList();
            return null;
        }

        public void ResetEventId()
        {
            _lastEventIdRead = null;
        }

        public int PrimaryLocation
        {
            get { return _singleLocationId; }
        }

        public bool HasLockDate
        {
            get { return CompanyPreferences.LockDate != null; }
        }

        /// <summary>
        /// The cast throws when no lock date is set, so check HasLockDate first.
        /// </summary>
        public DateTime LockDate{
            get { return (DateTime)CompanyPreferences.LockDate; }
        }

        /// <summary>
        /// Turns each counted row into a line, using the item, the Difference as unit count, the
        /// location and the adjustment account. Saved container lines are reused first and removed
        /// as they are taken, so each pass picks the next one. Example: 3 rows and 2 saved lines
        /// give two reused lines and one new line.
        /// </summary>
        protected void SetupInventoryAdjustmentFromInventoryCount(IAdjustInventoryContainer container)
        {
            if (EntInfo.Mode == EditMode.New)
            {
                if (EntInfo.EntityType == typeof(UICountInventory))
                {
                    var countInventoryList = (IList<UICountInventory>)EntInfo.Parameters[0];
                    var inventoryAdjustmentLines = DataRecord.Lines;
                    // Any existing memo is replaced by the localised count-inventory text.
                    DataRecord.Memo = LocalisationUtils.GetLocalisedText("InventoryAdjustment_CountInventory_MemoText", ProductProfile);
                    for (int index = 0; index < countInventoryList.Count; index++)
                    {
                        var countInventory = countInventoryList[index];
                        var savedLine = container.InventoryAdjustmentEventLineList.FirstOrDefault();
                        UIInventoryAdjustmentEventLine uiNewInventorylLine;
                        if (savedLine != null)
                        {
                            uiNewInventorylLine = new UIInventoryAdjustmentEventLine(savedLine);
                            // A line wrapped from a saved business object is linked to the context
                            // and to this event before it is added.
                            uiNewInventorylLine.SetContext(Context);
                            uiNewInventorylLine.InjectParentUIEvent(DataRecord);
                            container.InventoryAdjustmentEventLineList.Remove(savedLine);
                        }
                        else
                            uiNewInventorylLine = inventoryAdjustmentLines.GetNewLineItem();

                        uiNewInventorylLine.ItemId = countInventory.ItemId;
                        uiNewInventorylLine.UnitCount = Convert.ToDecimal(countInventory.Difference);
                        uiNewInventorylLine.BusinessObject.LocationId = countInventory.LocationId;
                        uiNewInventorylLine.BusinessObject.AccountId = countInventory.InventoryAdjustmentAccountId;

                        inventoryAdjustmentLines.Add(uiNewInventorylLine);
                    }
                }
            }
        }

        /// <summary>
        /// The count rows are turned into lines before the item lookups are injected, so those
        /// lookups cover the lines that come from the count.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UIInventoryAdjustmentEvent dataRecord)
        {
            var container = Context.GetContainerObject();
            if (dataRecord == null)
                return;

            SetupInventoryAdjustmentFromInventoryCount(container);

            dataRecord.DateOccurred = LastUsedDateOccurred;
            if (EntInfo.Mode == EditMode.New) //Invalidate Inv Adj Id if creating new
            {
                dataRecord.InventoryJournalNo = null;
                _lastEventIdRead = null;
                // The container's NextEventId is cached only when the business object has no event
                // id; otherwise the cache stays null and EventIdRead asks the service.
                if (string.IsNullOrEmpty(dataRecord.BusinessObject.EventId))
                    _lastEventIdRead = container.NextEventId;
                dataRecord.LastDateOccurred = LastUsedDateOccurred;
            }
            else if (EntInfo.Mode == EditMode.Select)
            {
                // In Select mode, the container's event is injected only when the first parameter
                // parses as an integer.
                if (EntInfo.Parameters.Length > 0)
                {
                    int i;
                    var para = EntInfo.Parameters[0].ToString();
                    if (Int32.TryParse(para, out i))
                        dataRecord.InjectBusinessObject(container.InventoryAdjustmentEvent);
                }
            }

            InjectUIItemLookups(dataRecord, container);
        }

        /// <summary>
        /// Missing keys leave the defaults from TryGetValue. Example: an item absent from
        /// OnHandQuantityDictionary is passed with a count of 0 and, if also absent from
        /// CurrentValueDictionary, an average cost of 0.
        /// </summary>
        private void InjectUIItemLookups(UIInventoryAdjustmentEvent dataRecord, IAdjustInventoryContainer container)
        {
            foreach (var line in dataRecord.Lines)
            {
                var lookup = dataRecord.BuildLookup<UIItemLookup, IItemLookup>(line.ItemId);
                var count = 0.0;
                container.OnHandQuantityDictionary.TryGetValue(line.ItemId, out count);

                var avgCost = 0.0m;
                container.CurrentValueDictionary.TryGetValue(line.ItemId, out avgCost);
                line.InjectUIItemLookup(lookup, Convert.ToDecimal(count),avgCost);

            }
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            // Runs after the base handling so the saved date becomes the default for the next
            // adjustment.
            LastUsedDateOccurred = DataRecord.DateOccurred;
        }

        protected override void OnAfterDataRecordLoaded(UIInventoryAdjustmentEvent dataRecord)
        {
            var adjustInventoryContainer = Context.GetContainerObject();
            if (InReversalMode)
            {
                //EventId will be retrieved from NextEventId when in Reversal Mode
                _lastEventIdRead = adjustInventoryContainer.NextEventId;
            }
            else
            {
                _lastEventIdRead = adjustInventoryContainer.InventoryAdjustmentEvent.EventId;
            }

            // A category is only injected when the container carries one.
            if (adjustInventoryContainer.Category != null)
            {
                var uiCategory = ConstructUIModel<ICategory, UICategory>(adjustInventoryContainer.Category);
                dataRecord.InjectUICategory(uiCategory);
            }

            InjectUIItemLookups(dataRecord, adjustInventoryContainer);

            // Records the loaded date as the baseline that later date changes are compared
            // against.
            dataRecord.SetOriginalDateOccurred(dataRecord.DateOccurred);
        }

        /// <summary>
        /// The base class fills the container first. Containers that are not adjust-inventory
        /// containers are left as the base set them; otherwise the event is attached and its local
        /// validation results are appended.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);
            var adjustInvoiceContainer = container as IAdjustInventoryContainer;
            if (adjustInvoiceContainer == null)
                return;

            adjustInvoiceContainer.InventoryAdjustmentEvent = DataRecord.BusinessObject;

            var localResults = DataRecord as IUIValidatableLocal;
            if (localResults != null)
                results.AddRange(localResults.ValidationResultsLocal());
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // Clears the dirty flag after a processed save so IsDirty reports false.
            DataRecord.ResetIsDirty();
        }
    }
}
