/*
 * Holds the category chosen for printing finance charges and exposes the company's
 * category-tracking preferences. Both flags read false when no preferences are loaded.
 */
using VALNEVIK.Huxley.API.Localization;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Category;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public class PrintFinanceChargeController : BaseController
	{

		private UICategory _category;
		public UICategory Category
		{
			get
			{
				return _category;
			}
			set
			{
				_category = value;
			}
		}

		public bool UseCategoryTracking
		{
			get
			{
				return CompanyPreferences != null && CompanyPreferences.TrackCategories;
			}
		}

		public bool RequireCategory
		{
			get
			{
				// True only when the preference is set to require a category, not when it merely
				// tracks categories.
				return CompanyPreferences != null && CompanyPreferences.RequireCategory == Huxley.API.Enums.PreferencesUseCategoryTrackingAction.Require;
			}
		}
	}
}
