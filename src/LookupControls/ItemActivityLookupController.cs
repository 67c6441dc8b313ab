/*
 * Supplies the activity combo box with time-billing item lookups, narrowed by a filter object. The
 * filter chooses between chargeable items in general and activities of one chargeability. Each
 * filter or display setter replaces or changes that filter and calls ResetData, so the next load
 * runs GetDataObjectList again with the new settings. The controller can also create a new
 * activity from typed text and find a lookup by id through the presentation lookup service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enum.Common;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling.Filters;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    /// <summary>
    /// All three switches start false; with that default the list shows chargeable items of any
    /// billing type.
    /// </summary>
    public class ItemActivityLookupFilter
    {
        public ItemActivityLookupFilter()
        {
            IsActiveOnly = false;
            IsActivitiesOnly = false;
            IsChargeableOnly = false;
        }

        public bool IsActiveOnly { get; set; }
        public bool IsActivitiesOnly { get; set; }
        public bool IsChargeableOnly { get; set; }
    }

    public class ItemActivityLookupController :
            BaseLookupController
                <IPresentationLookupService,
                IItemActivityLookup,
                UIItemActivityLookup,
                IActivity,
                IActivityService>
    {
        private ItemActivityLookupFilter _filterType = new ItemActivityLookupFilter();

        EntityComboBoxValueDisplayStyle _valueDisplayStyle;
        
        public bool IsActivitySelected { get; set; }

        protected override IEnumerable<IItemActivityLookup> GetDataObjectList()
        {
            IEnumerable<IItemActivityLookup> lookups;
            // Lookup data already held by the context is used as it comes, without the active
            // filter that is applied to service results.
            if (!Context.TryGetLookupData(out lookups))
            {
                lookups = ObjectService.GetItemActivityLookups()
                    .Where(a => a.IsActive);
            }
            var filterType = _filterType ?? new ItemActivityLookupFilter();
            // IsActivitySelected is written on each load and mirrors which branch ran.
            if (filterType.IsActivitiesOnly)
            {
                IsActivitySelected = true;
                // Chargeability must equal the flag, so with IsChargeableOnly false only
                // non-chargeable activities remain, not all of them.
                lookups = lookups.Where(a => a.TimeBillingType == TimeBillingSaleType.Activity && a.Chargeable == filterType.IsChargeableOnly);
            }
            else
            {
                IsActivitySelected = false;
                lookups = lookups.Where(a => a.Chargeable);
            }

            // Count() runs the query once before sorting; with zero or one item the unsorted
            // sequence is returned, still lazy.
            if (lookups != null && lookups.Count() > 1)
            {
                return lookups.OrderBy(a => a.Identifier).ToList();
            }

            return lookups;
        }

        public EntityComboBoxValueDisplayStyle ValueDisplayStyle
        {
            get { return _valueDisplayStyle; }
            set { _valueDisplayStyle = value; ResetData(); }
        }

        public IList GetActiveList()
        {
            if (DataList != null)
                return DataList.Where(x => x.IsActive).ToList();
            return null;
        }

        public void SetFilterType(ItemActivityLookupFilter filterType)
        {
            // Filters are compared by reference, so changing fields on the filter already set and
            // passing it again does not reload.
            if (_filterType != filterType)
            {
                _filterType = filterType;
                ResetData();
            }
        }

        public bool IsActivitiesOnly
        {
            get
            {
                return _filterType != null && _filterType.IsActivitiesOnly;
            }
            set
            {
                // A missing filter is created on demand, and each set reloads even if the value is
                // the same.
                if (_filterType == null)
                {
                    _filterType = new ItemActivityLookupFilter();
                }
                _filterType.IsActivitiesOnly = value;
                ResetData();
            }
        }

        public bool IsChargeableOnly
        {
            get
            {
                return _filterType != null && _filterType.IsChargeableOnly;
            }
            set
            {
                if (_filterType == null)
                {
                    _filterType = new ItemActivityLookupFilter();
                }
                _filterType.IsChargeableOnly = value;
                ResetData();
            }
        }


        public UIActivity PerformEasyAdd(String sourceText)
        {
            IEasyAddActivityService easyAddActivityService = Context.CreateService<IEasyAddActivityService>(false);
            String name = Languages.ActivityDetail_DefaultName;
            String number = sourceText;
            IActivity item;

            try
            {
                // Only the activities-only mode creates an item; otherwise, and after a handled
                // validation error, the method returns null. The typed text becomes the activity
                // number, and the name comes from the default resource string.
                if (IsActivitiesOnly)
                {
                    item = easyAddActivityService.GetNewItem(number, name);
                    item = easyAddActivityService.Insert(item);

                    return new UIActivity(item);
                }
            }
            catch (VALNEVIK.Huxley.API.HuxleyValidationException hve)
            {
                // Only validation exceptions are caught here; any other exception reaches the
                // caller.
                HandleValidationException(hve);
            }
            
            return null;
        }

        public override IItemActivityLookup GetLookupById(int id, params object[] otherInfo)
        {
            // Extra arguments are ignored; the lookup goes through the static overload with this
            // controller's service.
            return GetLookupById(ObjectService, id);
        }

        public static IItemActivityLookup GetLookupById(IPresentationLookupService service, int id)
        {
            return service.GetTimeBillingSaleActivityLookupById(id);
        }
    }
}
