/*
 * Supplies the activity list grid with the context's activities, filtered by unit type and active
 * status and sorted by identifier, loading them on a background worker. SetFilterType stores the
 * filter and resets the data at once. The ShowInactive setter only stores the flag, so
 * RefreshGridWithActiveStatus must be called afterwards to reload the grid.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
    public class ActivityListController : BaseControllerBusinessObject<
            IPresentationTimeBillingService, IActivitySummary, UIActivitySummary>
        {
            private UIActivityUnit _filterType;
            private bool _showInactive;

            public ActivityListController()
            {
                LoadDataOnBackgroundWorker = true;
            }

            public void SetFilterType(UIActivityUnit filterType)
            {
                _filterType = filterType;
                // ResetData(true) reloads the list so the new filter takes effect at once.
                ResetData(true);
            }

            private new ActivityListContext Context
            {
                get { return base.Context as ActivityListContext; }
            }

            /// <summary>
            /// Flips IsVisible on the stored activity through the service; the grid is not reloaded
            /// here.
            /// </summary>
            public void ToggleActiveStatus(UIActivitySummary uiActivity)
            {
                if (uiActivity != null)
                {
                    var activity = ActivityService.GetItemById(uiActivity.Id);
                    activity.IsVisible = !activity.IsVisible;
                    ActivityService.UpdateItem(activity);
                }
            }

            protected override IEnumerable<IActivitySummary> GetDataObjectList()
            {
                return GetFilteredList();
            }

            protected override IDeletingService GetDeletingService()
            {
                return ActivityService;
            }

            private IEnumerable<IActivitySummary> GetFilteredList()
            {
                var activitys = Context.GetContainerObject().Activities;
               

                if (_filterType != UIActivityUnit.Undefined)
                {
                    // Any defined filter other than Duration is treated as Quantity.
                    var unitType = _filterType == UIActivityUnit.Duration
                                       ? ActivityUnit.Duration
                                       : ActivityUnit.Quantity;
                    activitys = activitys.Where(a => a.UnitType == unitType);
                }
                // When inactive activities are hidden, only those with IsInactive false are kept;
                // when they are shown, no status filter applies.
                if (!_showInactive) 
                {
                    activitys = activitys.Where(l => l.IsInactive == _showInactive);
                }
                return activitys.OrderBy(a => a.Identifier);
            }

            /// <summary>
            /// Each access creates a new service instance from the context.
            /// </summary>
            private IActivityService ActivityService
            {
                get { return Context.CreateService<IActivityService>(); }
            }
            
            /// <summary>
            /// Setting this does not reload the grid; RefreshGridWithActiveStatus applies it.
            /// </summary>
            public bool ShowInactive {
                get { return _showInactive;} 
                set { _showInactive = value;}
            }

            public void RefreshGridWithActiveStatus()
            {
                DataList.ReloadItems(GetDataObjectList());
            }
        }
}
