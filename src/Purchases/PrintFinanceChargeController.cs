/*
 * Holds a category selection for printing finance charges and exposes two read-only flags taken
 * from the company preferences. Both flags are false whenever CompanyPreferences is null.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    using System.ComponentModel;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.UI.API.Services;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model;
    using VALNEVIK.Huxley.UI.Model.Facades.Category;
    using VALNEVIK.Huxley.UI.Model.Interfaces;
    using VALNEVIK.Huxley.UI.Utilities;

    public class PrintFinanceChargeController : BaseController
    {
        private UICategory _category;

        public UICategory Category {
            get { return _category; }
            set { _category = value; }
        }

        public bool UseCategoryTracking
        {
            get { return CompanyPreferences != null && CompanyPreferences.TrackCategories; }
        }

        public bool RequireCategory
        {
            // True only when the RequireCategory preference is exactly Warning; any other setting
            // gives false.
            get { return CompanyPreferences != null && CompanyPreferences.RequireCategory == PreferencesUseCategoryTrackingAction.Warning; }
        }
    }
}
