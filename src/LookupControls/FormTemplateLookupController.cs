/*
 * Serves form template definitions to a lookup control. They are fetched from the forms factory
 * for the current category and sub-category, with one template left out by display name. A dirty
 * flag connects the rest: ForceRefreshData and a refreshed-item notification set it, and the next
 * read of DataList through the lookup interface reloads the data and clears the flag. Changing
 * either category reloads the list at once.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using System.Collections.Generic;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.Extensions;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
	public class FormTemplateLookupController : BaseControllerBusinessObject<FormTemplateDefinition, UIFormTemplateDefinition>, IBaseLookupController
	{
		protected bool _isDataListDirty;

		IUIObject _selectedItem;

		public bool IsDataListDirty { get { return _isDataListDirty; } }

		public void ForceRefreshData()
		{
			_isDataListDirty = true;
		}

		bool IBaseLookupController.IsDataListDirty
		{
			get { return IsDataListDirty; }
		}

		object IBaseLookupController.DataList
		{
			get
			{
				// The flag is cleared after the reset, so one read reloads only once; when nothing
				// is pending, the cached list is returned unchanged.
				if (IsDataListDirty) ResetData();
				_isDataListDirty = false;
				return DataList;
			}
		}

		IUIObject IBaseLookupController.SelectedItemReference
		{
			get { return _selectedItem; }
			set { _selectedItem = value; }
		}

		public event EventHandler SelectedItemRefreshed;
		public event EventHandler SelectedItemDeleted;

		protected void InvokeSelectedItemDeleted()
		{
			var handler = SelectedItemDeleted;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected void InvokeSelectedItemRefreshed()
		{
			var handler = SelectedItemRefreshed;
			if (handler != null)
			{
				// The list is marked dirty only when some handler is subscribed; with no
				// subscribers, nothing happens.
				_isDataListDirty = true;
				handler(this, EventArgs.Empty);
			}
		}

		public bool RaiseListChangedEvents
		{
			get { return DataList.RaiseListChangedEvents; }
			set { DataList.RaiseListChangedEvents = value; }
		}

		protected override void Cleanup()
		{
			// Subscribers are dropped before base cleanup, so no handler can be reached from this
			// controller afterwards.
			SelectedItemRefreshed = null;
			SelectedItemDeleted = null;
			base.Cleanup();
		}

        protected override IEnumerable<FormTemplateDefinition> GetDataObjectList()
        {
            // Pay Slip MYOBB is created to keep backwards compatibility to merge field syntax
            return RFFactory.GetFormsFactory()
                .GetFormTemplateDefinitions(_formCategory, _formSubCategory)
                .Where(f => 
                f.TemplateInfo.FormTemplateDisplayName != "Pay Slip MYOBB 14f725cd-3804-474f-baad-8a3b6505c82f");
        }

		FormCategories _formCategory;

		public FormCategories FormCategory
		{
			get { return _formCategory; }
			set
			{
				// Every assignment reloads, even when the value is unchanged.
				_formCategory = value;
				ResetData(true);
			}
		}

		FormSubCategories _formSubCategory;

		public FormSubCategories FormSubCategory
		{
			get { return _formSubCategory; }
			set
			{
				_formSubCategory = value;
				ResetData(true);
			}
		}

		public short GetMaxLength()
		{
			return 255;
		}

	}

}
