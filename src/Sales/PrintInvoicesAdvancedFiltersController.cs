/*
 * Runs the advanced filter form for printing sales documents. It takes the filter from the first
 * entity parameter and picks a form template that suits the chosen document kind and detailed
 * sales type. GetFormSubcat turns the sales type into a form subcategory. ResetFormTemplateType
 * uses that subcategory to fill the invoice, mail label or packing slip template slot, and it
 * prefers the last-used form name stored through the company default form service. When the
 * container is prepared for processing, it receives the selected template name as a user property,
 * and the filter's validation results are added to the caller's list. The sale-type picker lists
 * are narrowed by product code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Helpers;

namespace VALNEVIK.Huxley.UI.Controllers.Sales;

public class PrintInvoicesAdvancedFiltersController : BaseControllerBusinessObject<IInvoiceSummaryFilter, UIPrintInvoicesFilter>, ICompanyDefaultFormController
{
	/// <summary>
	/// Backing field for InvoicesFilter. It is filled lazily from the entity parameters and reused
	/// after that.
	/// </summary>
	private UIPrintInvoicesFilter _invoicesFilter;

	public ICompanyDefaultFormClientService _companyDefaultFormClientService;

	public new PrintInvoicesContext Context => (PrintInvoicesContext)base.Context;

	/// <summary>
	/// The filter is resolved only while the field is null. The change handler is therefore
	/// attached once, on first resolution. A filter assigned through the setter is not subscribed.
	/// </summary>
	public UIPrintInvoicesFilter InvoicesFilter
	{
		get
		{
			if (_invoicesFilter == null && EntInfo.Parameters != null && EntInfo.Parameters.Count() > 0)
			{
				_invoicesFilter = EntInfo.Parameters[0] as UIPrintInvoicesFilter;
				_invoicesFilter.UIPropertyChanged += InvoicesFilterUiPropertyChanged;
			}
			return _invoicesFilter;
		}
		set
		{
			_invoicesFilter = value;
		}
	}

	/// <summary>
	/// Any UI property change revalidates the whole filter, so its validation results stay current
	/// while the user edits.
	/// </summary>
	private void InvoicesFilterUiPropertyChanged(object sender, UIPropertyChangedEventArgs e)
	{
		Validate(_invoicesFilter);
	}

	/// <summary>
	/// Acts only when the container is an IPrintInvoicesContainer. The property name is the
	/// subcategory enum name, and the value is the template name from the slot that matches
	/// InvoiceType. For example, MailLabel with SalesTypesDetailed.Quote gives the name "Quotes"
	/// and the label template's name. An empty slot or another InvoiceType leaves the value
	/// unchanged.
	/// </summary>
	protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
	{
		base.SetContainerWithObjectsToProcess(container, results);
		IPrintInvoicesContainer printInvoicesContainer = container as IPrintInvoicesContainer;
		if (printInvoicesContainer != null)
		{
			printInvoicesContainer.IsUpdateUserProperty = true;
			printInvoicesContainer.CurrentUserPropertyName = GetFormSubcat().ToString();
			switch (InvoicesFilter.InvoiceType)
			{
			case InvoiceType.Invoice:
				if (InvoicesFilter.SelectedTemplateDefinition != null)
				{
					printInvoicesContainer.CurrentUserPropertyValue = InvoicesFilter.SelectedTemplateDefinition.FormTemplateName.ToString();
				}
				break;
			case InvoiceType.MailLabel:
				if (InvoicesFilter.SelectedLabelTemplateDefinition != null)
				{
					printInvoicesContainer.CurrentUserPropertyValue = InvoicesFilter.SelectedLabelTemplateDefinition.FormTemplateName.ToString();
				}
				break;
			case InvoiceType.PackingSlip:
				if (InvoicesFilter.SelectedPackingSlipTemplateDefinition != null)
				{
					printInvoicesContainer.CurrentUserPropertyValue = InvoicesFilter.SelectedPackingSlipTemplateDefinition.FormTemplateName.ToString();
				}
				break;
			}
			// Validates again just before copying the results, so the caller's list reflects the
			// filter's final state.
			Validate(_invoicesFilter);
			results.AddRange(_invoicesFilter.ValidationResults());
		}
	}

	/// <summary>
	/// Each supported detailed sales type maps to one form subcategory. Any other value throws, and
	/// that exception reaches ResetFormTemplateType and SetContainerWithObjectsToProcess.
	/// </summary>
	private FormSubCategories GetFormSubcat()
	{
		switch (InvoicesFilter.SalesTypesDetailed)
		{
		case SalesTypesDetailed.NonTimeBilled:
			return FormSubCategories.Invoices;
		case SalesTypesDetailed.Quote:
			return FormSubCategories.Quotes;
		case SalesTypesDetailed.BackOrder:
			return FormSubCategories.BackOrders;
		case SalesTypesDetailed.Pick:
			return FormSubCategories.Picks;
		case SalesTypesDetailed.Pack:
			return FormSubCategories.Packs;
		case SalesTypesDetailed.ARInvoice:
			return FormSubCategories.ARInvoices;
		case SalesTypesDetailed.ARDirectInvoice:
			return FormSubCategories.ARDirectInvoices;
		case SalesTypesDetailed.InvoiceTimeBillingTimesheet:
			return FormSubCategories.InvoiceTimeBillingTimesheet;
		case SalesTypesDetailed.TimeBilling:
			return FormSubCategories.TimeBillings;
		case SalesTypesDetailed.NonTimeBilling:
			return FormSubCategories.NonTimeBillings;
		case SalesTypesDetailed.Order:
			return FormSubCategories.Orders;
		default:
			throw new Exception("NotAvailable");
		}
	}

	/// <summary>
	/// Fills only the template slot for the current InvoiceType. An existing selection is kept
	/// unless force is true. Other InvoiceType values change nothing, but the subcategory is still
	/// returned.
	/// </summary>
	public FormSubCategories ResetFormTemplateType(bool force)
	{
		FormSubCategories formSubcat = GetFormSubcat();
		switch (InvoicesFilter.InvoiceType)
		{
		case InvoiceType.Invoice:
			if (InvoicesFilter.SelectedTemplateDefinition == null || force)
			{
				InvoicesFilter.SelectedTemplateDefinition = GetUIFormTemplateDefinition(formSubcat);
			}
			break;
		case InvoiceType.MailLabel:
			if (InvoicesFilter.SelectedLabelTemplateDefinition == null || force)
			{
				InvoicesFilter.SelectedLabelTemplateDefinition = GetUIFormTemplateDefinition(formSubcat);
			}
			break;
		case InvoiceType.PackingSlip:
			if (InvoicesFilter.SelectedPackingSlipTemplateDefinition == null || force)
			{
				InvoicesFilter.SelectedPackingSlipTemplateDefinition = GetUIFormTemplateDefinition(formSubcat);
			}
			break;
		}
		return formSubcat;
	}

	/// <summary>
	/// Loads the Sales templates for the subcategory. It prefers the one whose name equals the
	/// last-used form for the current sales type and otherwise takes the first. With no templates,
	/// null is passed to ConstructUIModel.
	/// </summary>
	private UIFormTemplateDefinition GetUIFormTemplateDefinition(FormSubCategories subcat)
	{
		FormsFactory formsFactory = RFFactory.GetFormsFactory();
		List<FormTemplateDefinition> forms = formsFactory.GetFormTemplateDefinitions(FormCategories.Sales, subcat).ToList();
		string formname = LastUsedForm;
		FormTemplateDefinition templateDefinitions = forms.FirstOrDefault((FormTemplateDefinition t) => t.FormTemplateName == formname) ?? forms.FirstOrDefault();
		return ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(templateDefinitions);
	}

	/// <summary>
	/// Pairs every SaleType with its localised text. Arinvoice is left out only for the Basic and
	/// BasicPlus product codes.
	/// </summary>
	public object GetSaleTypeList()
	{
		List<KeyValuePair<SaleType, string>> list = new List<KeyValuePair<SaleType, string>>();
		SaleType[] saleTypes = (SaleType[])Enum.GetValues(typeof(SaleType));
		foreach (SaleType saleType in saleTypes)
		{
			if ((ProductCode != ProductCode.Basic && ProductCode != ProductCode.BasicPlus) || saleType != SaleType.Arinvoice)
			{
				list.Add(new KeyValuePair<SaleType, string>(saleType, saleType.GetLocalisedText(base.ProductProfile)));
			}
		}
		return list;
	}

	/// <summary>
	/// A detailed type is left out only when the current product code has an exclusion list that
	/// contains it. BasicPlus uses BaseAccountProductSalesTypeExclusionList and Basic uses
	/// BaseBasicProductSalesTypeExclusionList. Any other code gets every value.
	/// </summary>
	public object GetSaleTypeDetailedList()
	{
		List<KeyValuePair<SalesTypesDetailed, string>> list = new List<KeyValuePair<SalesTypesDetailed, string>>();
		SalesTypesDetailed[] detailedSaleTypes = (SalesTypesDetailed[])Enum.GetValues(typeof(SalesTypesDetailed));
		foreach (SalesTypesDetailed saleTypesDetailed in detailedSaleTypes)
		{
			if ((ProductCode != ProductCode.BasicPlus || !base.DataRecord.BaseAccountProductSalesTypeExclusionList.Contains(saleTypesDetailed)) && (ProductCode != ProductCode.Basic || !base.DataRecord.BaseBasicProductSalesTypeExclusionList.Contains(saleTypesDetailed)))
			{
				list.Add(new KeyValuePair<SalesTypesDetailed, string>(saleTypesDetailed, saleTypesDetailed.GetLocalisedText(base.ProductProfile)));
			}
		}
		return list;
	}

	/// <summary>
	/// True only for the two product codes compared here.
	/// </summary>
	public bool IsTimeBillingApplicable()
	{
		if (ProductCode != ProductCode.PlatinumLive)
		{
			return ProductCode == ProductCode.KoaLive;
		}
		return true;
	}

	private string GetStringUserPropertyName(string name)
	{
		IPrintInvoicesContainer printInvoicesContainer = Context.GetContainerObject();
		if (printInvoicesContainer == null)
		{
			return null;
		}
		if (printInvoicesContainer.CurrentUserPropertyList == null)
		{
			return null;
		}
		IUserPropertyString userProperty = (IUserPropertyString)printInvoicesContainer.CurrentUserPropertyList.FirstOrDefault((IUserProperty up) => up.Name.CompareTo(name) == 0);
		if (userProperty == null)
		{
			return null;
		}
		return userProperty.Value;
	}

	/// <summary>
	/// Each handled detailed type reads its own CompanyDefaultFormType key. Other types return
	/// null, and GetUIFormTemplateDefinition then falls back to the first template.
	/// </summary>
	public string GetStoredLastUsedFormsValueByFilter(SalesTypesDetailed salesType)
	{
		switch (salesType)
		{
		case SalesTypesDetailed.NonTimeBilled:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedNonTimeBilledsForm);
		case SalesTypesDetailed.ARInvoice:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedARInvoicesForm);
		case SalesTypesDetailed.TimeBilling:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedTimeBillingForm);
		case SalesTypesDetailed.ARDirectInvoice:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedARDirectInvoicesForm);
		case SalesTypesDetailed.NonTimeBilling:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedNonTimeBillingsForm);
		case SalesTypesDetailed.InvoiceTimeBillingTimesheet:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedInvoiceTimeBillingTimesheetForm);
		case SalesTypesDetailed.Order:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedOrdersForm);
		case SalesTypesDetailed.Quote:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedQuotesForm);
		case SalesTypesDetailed.BackOrder:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedBackOrdersForm);
		case SalesTypesDetailed.Pick:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedPicksForm);
		case SalesTypesDetailed.Pack:
			return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedPacksForm);
		default:
			return null;
		}
	}

	/// <summary>
	/// Uses the same mapping as the getter. Values for unhandled types are dropped without error.
	/// </summary>
	public void SetStoredLastUsedFormsValueByFilter(SalesTypesDetailed salesType, string value)
	{
		switch (salesType)
		{
		case SalesTypesDetailed.NonTimeBilled:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedNonTimeBilledsForm, value);
			break;
		case SalesTypesDetailed.ARInvoice:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedARInvoicesForm, value);
			break;
		case SalesTypesDetailed.TimeBilling:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedTimeBillingForm, value);
			break;
		case SalesTypesDetailed.ARDirectInvoice:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedARDirectInvoicesForm, value);
			break;
		case SalesTypesDetailed.NonTimeBilling:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedNonTimeBillingsForm, value);
			break;
		case SalesTypesDetailed.InvoiceTimeBillingTimesheet:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedInvoiceTimeBillingTimesheetForm, value);
			break;
		case SalesTypesDetailed.Order:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedOrdersForm, value);
			break;
		case SalesTypesDetailed.Quote:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedQuotesForm, value);
			break;
		case SalesTypesDetailed.BackOrder:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedBackOrdersForm, value);
			break;
		case SalesTypesDetailed.Pick:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedPicksForm, value);
			break;
		case SalesTypesDetailed.Pack:
			CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.LastUsedPacksForm, value);
			break;
		}
	}

	/// <summary>
	/// Keyed by the filter's current SalesTypesDetailed, so changing the sales type changes which
	/// stored value is read and written.
	/// </summary>
	private string LastUsedForm
	{
		get
		{
			return GetStoredLastUsedFormsValueByFilter(InvoicesFilter.SalesTypesDetailed);
		}
		set
		{
			SetStoredLastUsedFormsValueByFilter(InvoicesFilter.SalesTypesDetailed, value);
		}
	}

	/// <summary>
	/// The service is created from the current Context on first access unless one was assigned
	/// earlier. An assigned instance replaces it.
	/// </summary>
	public ICompanyDefaultFormClientService CompanyDefaultFormClientService
	{
		get
		{
			_companyDefaultFormClientService = _companyDefaultFormClientService ?? new CompanyDefaultFormClientService(Context);
			return _companyDefaultFormClientService;
		}
		set
		{
			_companyDefaultFormClientService = value;
		}
	}
}
