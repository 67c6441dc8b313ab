/*
 * Holds the options used to filter activity lookups: active only, chargeable only, and hourly. The
 * constructor sets the first two to false explicitly; IsHourly is not assigned there and starts at
 * the bool default of false.
 */
using System.Diagnostics.CodeAnalysis;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.DetailControllers;
using VALNEVIK.Huxley.UI.Controllers.DetailControllers.Activities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Activities;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    public class ActivityLookupFilter
    {
        public ActivityLookupFilter()
        {
            IsActiveOnly = false;
            IsChargeableOnly = false;
        }

        public bool IsActiveOnly { get; set; }
        public bool IsChargeableOnly { get; set; }
        public bool IsHourly { get; set; }

    }
}
