/*
 * Supplies the activity list for a lookup control. It first takes lookup data cached on the
 * context, falls back to fetching every activity lookup from the service, then narrows the list by
 * the current filter and sorts it by identifier. Changing the display style, the active-only flag
 * or the filter calls ResetData so the list is rebuilt. It can also create an activity from typed
 * text, and it reads the typed text's maximum length from the StringMaxLength validation rule for
 * whichever property is being searched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Resources;
using IPresentationLookupService = VALNEVIK.Huxley.Presentation.API.IPresentationLookupService;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class ActivityLookupController : BaseLookupController<IPresentationLookupService,
													IActivityLookup, UIActivityLookup, IActivity, IActivityService>
	{
		/// <summary>
		/// Starts non-null, but SetFilterType can store null, so readers fall back to a new default
		/// filter.
		/// </summary>
		private ActivityLookupFilter _filterType = new ActivityLookupFilter();
		private EntityComboBoxValueDisplayStyle _valueDisplayStyle;
		private bool _showActiveActivity;
		/// <summary>
		/// short.MaxValue marks the limit as not yet read from the rules; GetMaxLength only reads
		/// the rules while the field holds this value.
		/// </summary>
		private short _maxLength = 32767;

		protected override IEnumerable<IActivityLookup> GetDataObjectList()
		{
			IEnumerable<IActivityLookup> dataList;
			// Cached lookup data from the context takes priority; the service is only called when
			// none is cached.
			if (Context.TryGetLookupData(out dataList) == false)
			{
				dataList = ObjectService.GetAllActivityLookups(false);
			}


			var filterType = _filterType ?? new ActivityLookupFilter();
			// Only one filter applies, checked in this order, so a filter with both
			// IsChargeableOnly and IsHourly set keeps active chargeable activities of any unit.
			// The chargeable and hourly filters also drop inactive activities.
			if (filterType.IsChargeableOnly)
			{
				dataList = dataList.Where(a => a.IsActive && a.Chargeable);
			}
			else if (filterType.IsActiveOnly)
			{
				dataList = dataList.Where(a => a.IsActive);
			}
			else if (filterType.IsHourly)
			{
				dataList = dataList.Where(a => a.IsActive && a.IsHourly == ActivityUnit.Hourly);
			}

			// Sorting and materialising happen only for two or more items; an empty or single-item
			// sequence is returned as it is.
			if (dataList != null && dataList.Count() > 1)
			{
				return dataList.OrderBy(a => a.Identifier).ToList();
			}
			return dataList;
		}

		public EntityComboBoxValueDisplayStyle ValueDisplayStyle
		{
			get
			{
				return _valueDisplayStyle;
			}
			set
			{
				_valueDisplayStyle = value;
				ResetData();
				// Going back to the marker makes the next GetMaxLength call read the rule for the
				// property matching the new style.
				_maxLength = short.MaxValue;
			}
		}

		public bool ShowActiveActivities
		{
			get
			{
				return _showActiveActivity;
			}
			set
			{
				_showActiveActivity = value;
				// Guards against a null stored by SetFilterType.
				if (_filterType == null)
					_filterType = new ActivityLookupFilter();
				// Only the active-only flag is changed; a chargeable or hourly flag already set on
				// the filter still takes precedence in GetDataObjectList.
				_filterType.IsActiveOnly = value;
				ResetData();
			}
		}

		/// <summary>
		/// Works on the already loaded DataList without reloading it, and returns null when nothing
		/// is loaded.
		/// </summary>
		public IList GetActiveList()
		{
			if (DataList != null)
			{
				return DataList.Where(x => x.IsActive).ToList();
			}
			return null;
		}

		public void SetFilterType(ActivityLookupFilter filterType)
		{
			// This is a reference comparison, so passing the same filter instance again after
			// changing its flags does not reset the data.
			if (_filterType != filterType)
			{
				_filterType = filterType;
				ResetData();
			}
		}

		/// <summary>
		/// The typed text becomes the identifier and the localised default name is used as the
		/// name. On a validation failure the exception is handled and null is returned; other
		/// exceptions propagate.
		/// </summary>
		public UIActivity PerformEasyAdd(string sourceText)
		{
			var activityService = Context.CreateService<IEasyAddActivityService>(false);
			string activityIdentifier = sourceText;
			string activityName = Languages.ActivityDetail_DefaultName;
			try
			{
				IActivity activity = activityService.GetNewItem(activityIdentifier, activityName);
				activity = activityService.Insert(activity);
				return new UIActivity(activity);
			}
			catch (Huxley.API.HuxleyValidationException ex)
			{
				HandleValidationException(ex);
			}
			return null;
		}

		public short GetMaxLength()
		{
			if (_maxLength == short.MaxValue) // never load this field and so not loaded. we need to load here.
			{
				var rules = Context.GetObjectRules(typeof (UIActivity));

				// When the context holds no rules, a new entity is wrapped in a UI model with
				// context and validator to obtain its rules.
				if (rules == null || rules.Count() == 0)
				{
					var service = Context.CreateService<IActivityService>(false);
					var entity = service.GetNewItem();
					var model = (UIObject) ConstructUIModel<IActivity, UIActivity>(entity);
					model.SetContext(Context);
					model.SetValidator(service);
					rules = model.GetObjectRules();
				}

				// in easy add mode, using name as the search key.
				var propertyName = "ActivityID";
				if (ValueDisplayStyle == EntityComboBoxValueDisplayStyle.Name)
				{
					propertyName = "Name";
				}

				// Only the rule's first parameter is used. For example, a parameter of "50" sets
				// the limit to 50. If the rule is missing or the value does not parse, the limit
				// stays at the marker and the lookup is repeated on the next call.
				var rule = rules.FirstOrDefault(x => x.ObjectType == typeof(UIActivity)
					&& x.PropertyName == propertyName
					&& x.RuleTag == "CommonBusinessRules.StringMaxLength");

				if (rule != null && rule.Parameters != null && rule.Parameters.Any())
				{
					short maxLengthValue;
					if (short.TryParse(rule.Parameters.ElementAt(0).Value, out maxLengthValue))
					{
						_maxLength = maxLengthValue;
					}
				}
			}
			return _maxLength;
		}

		/// <summary>
		/// otherInfo is ignored; lookup is by id only.
		/// </summary>
		public override IActivityLookup GetLookupById(int id, params object[] otherInfo)
		{
			return GetLookupById(ObjectService, id);
		}

		public static IActivityLookup GetLookupById(IPresentationLookupService service, int id)
		{
			return service.GetActivityLookupById(id);
		}

		internal override IProcessNewLookupProvider GetProcessNewLookupProvider(object targetRecord, string targetProperty)
		{
			// The provider receives the current filter, or a default one when it is null.
			return new ProcessNewActivityLookupProvider(Context, targetRecord, targetProperty, _filterType ?? new ActivityLookupFilter());
		}
	}
} 
