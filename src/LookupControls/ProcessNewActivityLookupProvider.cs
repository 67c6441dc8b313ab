using System;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    /// <summary>
    /// ProcessNewLookupProvider for Activities
    /// </summary>
    class ProcessNewActivityLookupProvider : ProcessNewLookupProvider
    {
        private readonly ActivityLookupFilter _filter;

        public ProcessNewActivityLookupProvider(IUIContext context, object targetRecord, string targetProperty, ActivityLookupFilter filter)
            : base(context, targetRecord, targetProperty)
        {
            _filter = filter;
        }

        /// <summary>
        /// Returns the UIViewType of the window used to retrieve or create new Activities
        /// </summary>
        public override UIViewType ViewType
        {
            get { return UIViewType.Activity; }
        }

        /// <summary>
        /// Used to retrieve an Activity based on its identifier
        /// </summary>
        public override Func<string, object> GetItemByIdentifier
        {
            get
            {
                // Returns null for an unknown or hidden activity, and for an activity not measured in
                // hours when the filter is set to hourly.
                return (identifier =>
                {
                    var activityService = Context.CreateService<IActivityService>();
                    var activity = activityService.GetActivityByIdentifier(identifier);
                    
                    if (activity == null || !activity.IsVisible)
                    {
                        return null;
                    }

                    if (_filter.IsHourly && activity.ActivityUnitType != ActivityUnit.Hours)
                    {
                        return null;
                    }

                    var uiActivity = new UIActivity(activity);
                    return uiActivity;
                });
            }
        }
    }
}
