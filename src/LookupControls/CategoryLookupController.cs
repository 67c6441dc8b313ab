using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.EasyAdd;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.DataObjects;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Mapping;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Category;
using VALNEVIK.Huxley.UI.Resources;
using HuxleyUIException = VALNEVIK.Huxley.UI.Framework.Exception.HuxleyUIException;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	/// <summary>
	/// Lookup controller for cost categories. The list is sorted by identifier and can be limited
	/// to active categories.
	/// </summary>
	public class CategoryLookupController :
		BaseLookupController<IPresentationLookupService, ICategoryLookup, UICategoryLookup, ICategory, ICategoryService>
	{
		#region data members

		EntityComboBoxValueDisplayStyle _valueDisplayStyle;

		#region class members

		JobLookupFilter _filter = new JobLookupFilter();
		/// <summary>
		/// short.MaxValue is a sentinel meaning the max length has not been worked out yet.
		/// </summary>
		private short _maxLength = short.MaxValue;
		#endregion

		#endregion

		#region methods

		#region override methods

		#region protected methods

		protected override IEnumerable<ICategoryLookup> GetDataObjectList()
		{
			IEnumerable<ICategoryLookup> categories = null;
			if (!Context.TryGetLookupData(out categories))
			{
				categories = ObjectService.GetAllLookups(SetType.Category, null).OfType<ICategoryLookup>();
			}
			// Do as much of the filtering as we can here otherwise we end up with weird restrictions on
			// the query which will kill the performance of the SQL (particularly when the SQL Server is not
			// running in hosted mode)
			if (IsActive)
				categories = categories.Where(c => c.IsActive);

			// Count() enumerates the query once. Lists with zero or one category are returned
			// unsorted.
			if (categories != null && categories.Count() > 1)
			{
				return categories.OrderBy(a => a.Identifier);
			}
			return categories;
		}

		#endregion

		#endregion

		/// <summary>
		/// Gets or sets how the category value is displayed.
		/// </summary>
		public EntityComboBoxValueDisplayStyle ValueDisplayStyle
		{
			get { return _valueDisplayStyle; }
			set
			{
				_valueDisplayStyle = value;
				ResetData();

				// Reset the maximum length so that it is recalculated for the new display style
				_maxLength = short.MaxValue;
			}
		}


		/// <summary>
		/// To set true if the active categories required.
		/// </summary>
		public bool IsActive { get; set; }

		
		/// <summary>
		/// Gets the active list.
		/// </summary>
		public IList GetActiveList()
		{
			if (DataList != null)
			{
				return DataList.Where(x => x.IsActive).ToList();
			}
			return null;
		}

		/// <summary>
		///	Creates a new category based on the supplied source text. The new category will have all its optional details undefined.
		/// </summary>
		public UICategory PerformEasyAdd(string sourceText)
		{
			var ts = Context.CreateService<IEasyAddCategoryService>();
			// Unlike the card easy-add, the text is not trimmed.
			string name = sourceText;
			string letter = Languages.CategoryDetail_DefaultName;

			try
			{
				ICategory category = ts.GetNewItem(name, letter);
				category = ts.Insert(category);
				return new UICategory(category);
			}
			catch (HuxleyValidationException ex)
			{
				HandleValidationException(ex);
			}
			return null;
		}
		/// <summary>
		/// Returns the maximum length of CategoryNumber,
		/// or the Name if the value is being displayed as name.
		/// Will return the maximum number of characters that can be displayed in the widget
		/// </summary>
		/// <returns>The maximum length of the user editable name</returns>
		public short GetMaxLength()
		{
			// The result is cached. If no StringMaxLength rule is found or its value does not
			// parse, the field stays at short.MaxValue and the lookup is tried again on every
			// call.
			if (_maxLength == short.MaxValue)
			{
				// Backing fields updated with values from backend

				var ruleDescriptors = Context.GetObjectRules(typeof(UICategory));
				if (ruleDescriptors == null || ruleDescriptors.Count() == 0)
				{
					// When the context has no rules for UICategory, they are read from a temporary
					// new category bound to the service as its validator.
					var service = Context.CreateService<ICategoryService>();
					var category = service.GetNewItem();
					var tempViewObject = this.ConstructUIModel<ICategory, UICategory>(category);
					tempViewObject.SetContext(Context);
					tempViewObject.SetValidator(service);
					ruleDescriptors = tempViewObject.GetObjectRules();
				}

				// The rule is read from Name only when the display style is Name. Every other
				// style uses CategoryNumber.
				string propertyName = "CategoryNumber";
				if (ValueDisplayStyle == EntityComboBoxValueDisplayStyle.Name)
				{
					propertyName = "Name";
				}
				var commonRules = ruleDescriptors.Where(x => (x.ObjectType == typeof(UICategory) &&
				                                              x.PropertyName == propertyName &&
				                                              x.RuleTag == "CommonBusinessRules.StringMaxLength")).FirstOrDefault();
				if (commonRules != null && commonRules.Parameters != null && commonRules.Parameters.Count() > 0)
				{
					// One rule - get the parameter
					string value = commonRules.Parameters.ElementAt(0).Value;
					// Only the first parameter is read. For example, a value of "10" gives a max
					// length of 10.
					short shortValue = short.MaxValue;
					if (Int16.TryParse(value, out shortValue))
					{							
						_maxLength = shortValue;
					}
				}
			}

			return _maxLength;
		}
		public override ICategoryLookup GetLookupById(int id, params object[] otherInfo)
		{
			return GetLookupById(ObjectService, id);
		}

		public static ICategoryLookup GetLookupById(IPresentationLookupService service, int id)
		{
			return service.GetCategoryLookupById(id);
		}
		#endregion
	}
}
