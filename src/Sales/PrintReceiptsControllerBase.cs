/*
 * Shared logic for receipt-printing controllers. It keeps a lazily built filter whose property
 * changes reload the data through ResetData(true), remembers the last-used receipt form through
 * the company default form service, and can re-sort the displayed list. Subclasses supply the
 * initial and alternate-tab filters. UpdateFilter stores the chosen form name. When the selection
 * differs from the incoming filter's, SetFilterFromCache picks a form template by the stored name
 * with notifications suppressed, so selecting the form does not trigger a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public abstract class PrintReceiptsControllerBase<TServ, TPubBusObj, TUiEnt> : BaseControllerBusinessObject<TServ, TPubBusObj, TUiEnt>
		where TServ : class, VALNEVIK.Huxley.API.Services.Core.IServiceBase 
		where TPubBusObj : class 
		where TUiEnt : class, IUIObject<TPubBusObj>
	{

		private ICompanyDefaultFormClientService _companyDefaultFormClientService;
		private UIPrintReceiptsFilter _printReceiptsFilter;

		public ICompanyDefaultFormClientService CompanyDefaultFormClientService
		{
			// Built lazily from Context unless a different implementation has been assigned
			// through the setter.
			get { return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(this.Context)); }
			set { _companyDefaultFormClientService = value; }
		}

		/// <summary>
		/// Hides the base Context; the cast throws if the context is not a PrintReceiptContext.
		/// </summary>
		public new PrintReceiptContext Context => ((PrintReceiptContext)base.Context);

		/// <summary>
		/// Re-evaluated on each enumeration; every DataList item must implement IUICheckable or the
		/// cast throws.
		/// </summary>
		public IEnumerable<IUICheckable> CheckedItems => this.DataList.Cast<IUICheckable>().Where(s => s.Checked);

		/// <summary>
		/// False when company preferences are absent.
		/// </summary>
		public bool TransactionsCantBeChanged => this.CompanyPreferences != null && !(this.CompanyPreferences).ChangeableTransactions;

		public UIPrintReceiptsFilter PrintReceiptsFilter
		{
			get
			{
				// Built once, and the handler is attached only here, so it is never subscribed
				// twice.
				if (_printReceiptsFilter == null)
				{
					_printReceiptsFilter = InitializeFilter();
					_printReceiptsFilter.UIPropertyChanged += Filter_PropertyChanged;
				}
				return _printReceiptsFilter;
			}
		}
		
		public string LastUsedForm
		{
			get { return GetStoredLastUsedForm(); }
			set { SetStoredLastUsedForm(value); }
		}
		
		public string GetStoredLastUsedForm()
		{
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.PrintReceipt, null);
			
		}
		public void SetStoredLastUsedForm(string value)
		{
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.PrintReceipt, value);
		}

		public void SortDataList(Func<TUiEnt, object> selector, bool isAscending)
		{
			IOrderedEnumerable<TUiEnt> sortedEnumerable;
			if (isAscending)
			{
				sortedEnumerable = DataList.OrderBy(selector);
			}
			else
			{
				sortedEnumerable = DataList.OrderByDescending(selector);
			}

			// The list is rebuilt from the sorted business objects and injected, rather than
			// reordered in place.
			var collection = this.ConstructUIModelList<TPubBusObj, UIObjectList<TUiEnt, TPubBusObj>, TUiEnt>(sortedEnumerable.Select(s => s.BusinessObject));
			InvokeInjectDataList(collection);

		}

		public abstract UIPrintReceiptsFilter InitializeFilter();

		public abstract UIPrintReceiptsFilter GetAnotherTabFilter();

		public virtual void UpdateFilter(UIPrintReceiptsFilter filter)
		{
			PrintReceiptsFilter.UpdateFilter(filter);
			if (PrintReceiptsFilter.SelectedFormforReceipt != null)
				LastUsedForm = PrintReceiptsFilter.SelectedFormforReceipt.FormTemplateName;

			if (PrintReceiptsFilter.SelectedFormforReceipt != filter.SelectedFormforReceipt)
			{
				SetFilterFromCache();
			}
		}

		public virtual void SetFilterFromCache()
		{
			try
			{
				// Suppression stops the form assignment below from firing Filter_PropertyChanged
				// and reloading data; the finally block restores it even on the early returns.
				PrintReceiptsFilter.SuppressUIPropertyChanged = true;
				PrintReceiptsFilter.IsPrinting = true;

				var formName = LastUsedForm;

				//is it already set in to the filter? don't need to look it up then
				if (PrintReceiptsFilter.SelectedFormforReceipt != null && PrintReceiptsFilter.SelectedFormforReceipt.FormTemplateName == formName)
					return;

				//see if we can find this based on the name
				var definitions = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Sales).ToList();
				if (!definitions.Any())
					return;

				// Falls back to the first Sales form template when no template matches the stored
				// name.
				var definition = definitions.FirstOrDefault(t => t.FormTemplateName == formName) ?? definitions.FirstOrDefault();
				PrintReceiptsFilter.SelectedFormforReceipt = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(definition);
			}
			finally
			{
				PrintReceiptsFilter.SuppressUIPropertyChanged = false;
			}
		}
		private void Filter_PropertyChanged(object sender, UIPropertyChangedEventArgs e)
		{
			// Any filter property change reloads the data.
			this.ResetData(true);
		}
	}
}
