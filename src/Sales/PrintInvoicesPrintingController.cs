/*
 * Drives a screen that lists sales documents to print. It loads their summaries through the print
 * context, using a filter kept in the session store together with a separate cached email filter,
 * and keeps the user's checked rows when the list is reloaded. The chosen sales type is mapped to
 * invoice, label and packing-slip form subcategories. Form templates are then picked for each of
 * those, and the last-used template name for each sales type is remembered through the company
 * default form service. ResetFormTemplateType must run before SetPrintParametersFilter, because
 * the latter reads the three subcategory fields the former sets. Checked rows become the contents
 * of the print container, and can also be sent for payment identification in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Utilities;
using Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    /// <summary>
    /// Its list rows are UIPrintInvoicesSummary models wrapping IPrintInvoicesSummary objects. It
    /// also acts as the checked-item and company-default-form controller for the screen.
    /// </summary>
    public class PrintInvoicesPrintingController : BaseControllerBusinessObject<IPresentationPrintEmailService, IPrintInvoicesSummary, UIPrintInvoicesSummary>, ICheckedItemController, ICompanyDefaultFormController
    {
        #region Variables

        /// <summary>
        /// Created on first use by the PaymentIdentificationHelper property.
        /// </summary>
        private IPaymentIdentificationHelper _paymentIdentificationHelper;
        /// <summary>
        /// Ids of the rows that were checked just before a reset. They are restored and then
        /// cleared by OnAfterDataListLoaded; null means there is nothing to restore.
        /// </summary>
        private List<int> _oldCheckedItemsId;
        /// <summary>
        /// Backing field for PrintStatementsFilter. It stays null until that property is first
        /// read.
        /// </summary>
        private UIPrintInvoicesFilter _printStatementsFilter;
        /// <summary>
        /// The form subcategories chosen by ResetFormTemplateType for the invoice, label and
        /// packing-slip templates. A value of 0 means that kind of form is not used for the current
        /// sales type.
        /// </summary>
        private FormSubCategories _invoiceCat;
        private FormSubCategories _labelCat;
        private FormSubCategories _packingslipCat;
        #endregion
        #region BaseController

        /// <summary>
        /// Hides the base Context with a typed view. The cast throws if the base context is not an
        /// IPrintInvoicesContext.
        /// </summary>
        public new IPrintInvoicesContext Context
        {
            get { return (IPrintInvoicesContext)base.Context; }
        }

        private IPaymentIdentificationHelper PaymentIdentificationHelper
        {
            // Built once from the current Context and reused after that. A later change of Context
            // is not seen by the cached helper.
            get { return _paymentIdentificationHelper ?? (_paymentIdentificationHelper = new PaymentIdentificationHelper(Context)); }
        }
        /// <summary>
        /// Takes a snapshot of the checked row ids before the base reset, but only when a list has
        /// been loaded. OnAfterDataListLoaded can then re-check those rows.
        /// </summary>
        protected override void OnResetData(bool repopulateOnly)
        {
            if (IsDataListLoaded)
            {
                _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
            }

            base.OnResetData(repopulateOnly);
        }
        /// <summary>
        /// Runs after the base handling, so the re-checking below is applied to the final rows.
        /// </summary>
        protected override void OnAfterDataListLoaded(UIModelList<UIPrintInvoicesSummary, IPrintInvoicesSummary> list)
        {
            base.OnAfterDataListLoaded(list);
            if (_oldCheckedItemsId != null)
            {
                // Only rows whose Id is still in the new list get checked again. Ids that are gone
                // are dropped quietly.
                foreach (var printInvoicesSummary in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
                {
                   printInvoicesSummary.Checked = true;
                }
                // Cleared so that a later load which did not come through OnResetData does not
                // re-apply an old selection.
                _oldCheckedItemsId = null;
            }
        }

        /// <summary>
        /// Turns both the print filter and the email filter into DTOs and fetches one container for
        /// both. The summary list is returned, or null when the context returns no container.
        /// </summary>
        protected override IEnumerable<IPrintInvoicesSummary> GetDataObjectList()
        {
            // Reads the backing field directly, not the property, so this does not run the
            // property's lazy setup or its side effects.
            var filter = _printStatementsFilter.ConvertToDTO();
            var emailFilter = GetEmailFilterCachedObject();
            var container = Context.GetPrintInvoicesBothContainer(filter, emailFilter.ConvertToDTO());

            return container == null ? null : container.PrintInvoicesSummaryList;
        }
        
        public UIPrintInvoicesFilter PrintStatementsFilter
        {
            get
            {
                // First read only: rebuild the filter from the session store, ask the context for
                // the sales type it currently uses, and hook up change handling.
                if (_printStatementsFilter == null)
                {
                    _printStatementsFilter = new UIPrintInvoicesFilter();
                    _printStatementsFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.PrintStatementsFilter, _printStatementsFilter);
                    
                    // Set true only for this first container fetch. The getter sets it back to
                    // false below on every read.
                    _printStatementsFilter.IsSaleTypeBlank = true;
                    var emailFilter = GetEmailFilterCachedObject();
                    
                    var container = Context.GetPrintInvoicesBothContainer(_printStatementsFilter.ConvertToDTO(), emailFilter.ConvertToDTO());

                    if (container != null)
                    {
                        // The container's current sales type, an integer, is cast to the enum and
                        // becomes the filter's starting sales type. With no container, the stored
                        // or default value stays.
                        _printStatementsFilter.SalesTypesDetailed = (SalesTypesDetailed)container.CurrentSalesTypesDetailed;
                    }

                    // PropertyValue mirrors the sales type as an int. For example, if the sales
                    // type is Order, it holds (int)SalesTypesDetailed.Order.
                    _printStatementsFilter.PropertyValue = (int)_printStatementsFilter.SalesTypesDetailed;
                    // Subscribed only here, so the handler is attached once per filter instance. A
                    // filter assigned through the setter gets no handler.
                    _printStatementsFilter.UIPropertyChanged += FilterPropertyChanged;
                }
                // Every read clears the blank flag and re-syncs PropertyValue. Reading this
                // property therefore writes to the filter each time.
                _printStatementsFilter.IsSaleTypeBlank = false;

                _printStatementsFilter.PropertyValue = (int)_printStatementsFilter.SalesTypesDetailed;

                return _printStatementsFilter;
            }
            set { _printStatementsFilter = value; }
        }

        /// <summary>
        /// Evaluated lazily. Each enumeration filters DataList again, so it reflects the checks as
        /// they are now. The cast throws if a row is not IUICheckable.
        /// </summary>
        public IEnumerable<IUICheckable> CheckedItems
        {
            get { return DataList.Cast<IUICheckable>().Where(s => s.Checked); }
        }

        /// <summary>
        /// Keeps the copy counts for labels and packing slips at one or more, then reloads the data
        /// for any other property change.
        /// </summary>
        private void FilterPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // A label count of 0 is raised to 1 when the invoice type is Label. Any count other
            // than 0 is left as it is.
            if (PrintStatementsFilter.InvoiceType == InvoiceType.Label && PrintStatementsFilter.PrintNCopiesOfEachLabel == 0)
            {
                PrintStatementsFilter.PrintNCopiesOfEachLabel = 1;
            }

            if (PrintStatementsFilter.InvoiceType == InvoiceType.PackingSlip && PrintStatementsFilter.PrintNCopiesOfEachPackingSlip == 0)
            {
                PrintStatementsFilter.PrintNCopiesOfEachPackingSlip = 1;
            }

            // Copy counts only affect printing, not which rows appear. If the assignments above
            // raise this event again, they end here without a reload.
            if (e.PropertyName == "PrintNCopiesOfEach" ||
                e.PropertyName == "PrintNCopiesOfEachPackingSlip" ||
                e.PropertyName == "PrintNCopiesOfEachLabel")
            {
                return;
            }

            // Any other filter change repopulates the list. The checked rows are carried across by
            // OnResetData and OnAfterDataListLoaded.
            ResetData(true);
        }

        /// <summary>
        /// Builds (value, localised text) pairs for every SalesTypesDetailed value, skipping those
        /// listed on the filter for the Account or Basic product. Other product codes get every
        /// value. The result is returned as object, holding a List of KeyValuePair.
        /// </summary>
        public object GetInvoiceTypeList()
        {
            var filters = new List<KeyValuePair<SalesTypesDetailed, string>>();
            foreach (SalesTypesDetailed invoiceType in Enum.GetValues(typeof(SalesTypesDetailed)))
            {
                if (ProductCode == ProductCode.Account && PrintStatementsFilter.BaseAccountProductSalesTypeExclusionList.Contains(invoiceType))
                {
                    continue;
                }

                if (ProductCode == ProductCode.Basic && PrintStatementsFilter.BaseBasicProductSalesTypeExclusionList.Contains(invoiceType))
                {
                    continue;
                }

                filters.Add(new KeyValuePair<SalesTypesDetailed, string>(invoiceType, invoiceType.GetLocalisedText(ProductProfile)));
            }

            return filters;
        }
        #endregion

        #region Controller

        /// <summary>
        /// Maps the filter's sales type to the three form subcategories. For example, Quote gives
        /// QuoteType1 for the invoice form, LabelType4 for the label and 0 for the packing slip,
        /// which means none.
        /// </summary>
        public void ResetFormTemplateType()
        {
            // All three are reset first, so each case only sets the forms that apply to it. Every
            // other form stays at 0.
            _invoiceCat = 0;
            _labelCat = 0;
            _packingslipCat = 0;

            switch (PrintStatementsFilter.SalesTypesDetailed)
            {
                case SalesTypesDetailed.Invoice:
                    _invoiceCat = FormSubCategories.EstimateType1;
                    _labelCat = FormSubCategories.LabelType1;
                    _packingslipCat = FormSubCategories.PackingSlipType1;
                    break;
                case SalesTypesDetailed.Order:
                    _invoiceCat = FormSubCategories.OrderType1;
                    _labelCat = FormSubCategories.LabelType3;
                    _packingslipCat = FormSubCategories.PackingSlipType3;
                    break;
                case SalesTypesDetailed.CashSale:
                    _invoiceCat = FormSubCategories.VoucherType1;
                    _labelCat = FormSubCategories.LabelType2;
                    _packingslipCat = FormSubCategories.PackingSlipType2;
                    break;
                case SalesTypesDetailed.Quote:
                    _invoiceCat = FormSubCategories.QuoteType1;
                    _labelCat = FormSubCategories.LabelType4;
                    break;
                case SalesTypesDetailed.ItemLabel:
                    _labelCat = FormSubCategories.LabelType1;
                    break;
                case SalesTypesDetailed.OrderLabel:
                    _labelCat = FormSubCategories.LabelType3;
                    break;
                case SalesTypesDetailed.CashSaleLabel:
                    _labelCat = FormSubCategories.LabelType2;
                    break;
                case SalesTypesDetailed.QuoteLabel:
                    _labelCat = FormSubCategories.LabelType4;
                    break;
                case SalesTypesDetailed.InvoicePackingSlip:
                    _packingslipCat = FormSubCategories.PackingSlipType1;
                    break;
                case SalesTypesDetailed.InvoiceOrderPackingSlip:
                    _packingslipCat = FormSubCategories.PackingSlipType3;
                    break;
                case SalesTypesDetailed.CashSalePackingSlip:
                    _packingslipCat = FormSubCategories.PackingSlipType2;
                    break;
                default:
                    // Any unlisted sales type throws. By this point all three subcategories have
                    // already been reset to 0.
                    throw new Exception("NotAvailable");
            }
        }

        /// <summary>
        /// Picks a template for each active subcategory, or sets it to null where that subcategory
        /// is 0. All the definitions are fetched in one call to the forms factory.
        /// </summary>
        public void SetPrintParametersFilter()
        {
            var formsFactory = RFFactory.GetFormsFactory();
            var pairs = new List<FormTemplatePair>();

            if (_invoiceCat != 0)
            {
                pairs.Add(new FormTemplatePair { Category = FormCategories.Sales, SubCategory = _invoiceCat });
            }

            if (_labelCat != 0)
            {
                pairs.Add(new FormTemplatePair { Category = FormCategories.Sales, SubCategory = _labelCat });
            }

            if (_packingslipCat != 0)
            {
                pairs.Add(new FormTemplatePair { Category = FormCategories.Sales, SubCategory = _packingslipCat });
            }

            // A single query for all the needed subcategories. Each block below filters this list
            // again by its own subcategory.
            var formTemplateDefs = formsFactory.GetFormTemplateDefinitions(pairs).ToList();

            try
            {
                // Change events are turned off while the selections are assigned, so
                // FilterPropertyChanged does not reload the list for them. The finally block turns
                // events back on even if a lookup throws.
                PrintStatementsFilter.SuppressUIPropertyChanged = true;

                if (_invoiceCat != 0)
                {
                    // The current selection is kept when its name equals the stored last-used
                    // name. Otherwise a new one is chosen.
                    if (PrintStatementsFilter.SelectedTemplateDefinition == null || PrintStatementsFilter.SelectedTemplateDefinition.FormTemplateName != LastUsedInvoiceForm)
                    {
                        var filteredFormTemplateDefs = formTemplateDefs.Where(x => x.TemplateInfo.Category == FormCategories.Sales && x.TemplateInfo.SubCategory == _invoiceCat).ToList();
                        // The template named as last used is preferred; otherwise the first one in
                        // the subcategory is used. When the subcategory has no definitions, null
                        // is what gets passed on.
                        var selectedFormTemplateDef = filteredFormTemplateDefs.FirstOrDefault(t => t.FormTemplateName == LastUsedInvoiceForm) ?? filteredFormTemplateDefs.FirstOrDefault();
                        PrintStatementsFilter.SelectedTemplateDefinition = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(selectedFormTemplateDef);
                    }
                }
                else
                {
                    PrintStatementsFilter.SelectedTemplateDefinition = null;
                }

                if (_labelCat != 0)
                {
                    // Same rule for the label template, compared against the last-used label name
                    // for the current sales type.
                    if (PrintStatementsFilter.SelectedLabelTemplateDefinition == null || PrintStatementsFilter.SelectedLabelTemplateDefinition.FormTemplateName != LastUsedLabelForm)
                    {
                        var filteredLabelFormTemplateDefs = formTemplateDefs.Where(x => x.TemplateInfo.Category == FormCategories.Sales && x.TemplateInfo.SubCategory == _labelCat).ToList();
                        var selectedLabelFormTemplateDef = filteredLabelFormTemplateDefs.FirstOrDefault(t => t.FormTemplateName == LastUsedLabelForm) ?? filteredLabelFormTemplateDefs.FirstOrDefault();
                        PrintStatementsFilter.SelectedLabelTemplateDefinition = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(selectedLabelFormTemplateDef);
                    }
                }
                else
                {
                    PrintStatementsFilter.SelectedLabelTemplateDefinition = null;
                }

                if (_packingslipCat != 0)
                {
                    // Same rule for the packing-slip template, compared against the last-used
                    // packing-slip name for the current sales type.
                    if (PrintStatementsFilter.SelectedPackingSlipTemplateDefinition == null || PrintStatementsFilter.SelectedPackingSlipTemplateDefinition.FormTemplateName != LastUsedPackingSlipForm)
                    {
                        var filteredPlFormTemplateDefs = formTemplateDefs.Where(x => x.TemplateInfo.Category == FormCategories.Sales && x.TemplateInfo.SubCategory == _packingslipCat).ToList();
                        var selectedPlFormTemplateDef = filteredPlFormTemplateDefs.FirstOrDefault(t => t.FormTemplateName == LastUsedPackingSlipForm) ?? filteredPlFormTemplateDefs.FirstOrDefault();
                        PrintStatementsFilter.SelectedPackingSlipTemplateDefinition = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(selectedPlFormTemplateDef);
                    }
                }
                else
                {
                    PrintStatementsFilter.SelectedPackingSlipTemplateDefinition = null;
                }
            }
            finally
            {
                PrintStatementsFilter.SuppressUIPropertyChanged = false;
            }
        }

        /// <summary>
        /// Applies the user's filter edits, then stores the chosen template names as last-used
        /// under the filter's sales type. Templates are re-picked only when the applied selections
        /// differ from the ones in the filter passed in.
        /// </summary>
        public void UpdateFilter(UIPrintInvoicesFilter filter)
        {
            // Runs before the last-used writes, so a sales type changed by this update decides
            // which stored slots the names go to.
            PrintStatementsFilter.UpdateFilter(filter);

            if (PrintStatementsFilter.SelectedTemplateDefinition != null)
            {
                LastUsedInvoiceForm = PrintStatementsFilter.SelectedTemplateDefinition.FormTemplateName;
            }

            if (PrintStatementsFilter.SelectedPackingSlipTemplateDefinition != null)
            {
                LastUsedPackingSlipForm = PrintStatementsFilter.SelectedPackingSlipTemplateDefinition.FormTemplateName;
            }

            if (PrintStatementsFilter.SelectedLabelTemplateDefinition != null)
            {
                LastUsedLabelForm = PrintStatementsFilter.SelectedLabelTemplateDefinition.FormTemplateName;
            }

            // The comparison uses the != operator on the template models. Any difference makes
            // SetPrintParametersFilter run, and it then sees the names just stored.
            if (PrintStatementsFilter.SelectedTemplateDefinition != filter.SelectedTemplateDefinition ||
                PrintStatementsFilter.SelectedPackingSlipTemplateDefinition != filter.SelectedPackingSlipTemplateDefinition ||
                PrintStatementsFilter.SelectedLabelTemplateDefinition != filter.SelectedLabelTemplateDefinition)
            {
                SetPrintParametersFilter();
            }
        }

        /// <summary>
        /// Fills the print container from the checked rows, unless the context is the email
        /// variant. In that case nothing is added, not even by the base class.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            if (Context.IsPrintInvoiceEmailContext)
            {
                return;
            }

            base.SetContainerWithObjectsToProcess(container, results);

            var printContainer = container as IPrintInvoicesContainer;
            if (printContainer == null)
            {
                return;
            }

            // A list that is already present is left unchanged and is not rebuilt from the checked
            // rows.
            if (printContainer.PrintInvoicesSummaryList != null)
            {
                return;
            }

            printContainer.PrintInvoicesSummaryList = new List<IPrintInvoicesSummary>();
            printContainer.PrintingDocumentAction = DocumentAction.Print;
            foreach (var item in DataList)
            {
                // Only rows that are both checked and savable are sent. Their local validation
                // results are added to the caller's results list.
                if (item.CanPerformSave && item.Checked)
                {
                    printContainer.PrintInvoicesSummaryList.Add(item.BusinessObject);
                    var validationResults = item.BusinessObject as IUIValidatableLocal;
                    if (validationResults != null)
                    {
                        results.AddRange(validationResults.ValidationResultsLocal());
                    }
                }
            }
        }
        /// <summary>
        /// After a successful run, every row is marked clean, whether or not it was printed.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            foreach (var printInvoicesSummary in DataList)
            {
                printInvoicesSummary.ResetIsDirty();
            }
        }

        /// <summary>
        /// True only when company preferences exist and do not allow transactions to be changed.
        /// Null preferences give false.
        /// </summary>
        public bool TransactionsCantBeChanged
        {
            get { return CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions; }
        }

        /// <summary>
        /// Builds a fresh filter on each call from the session entry for the email filter, and
        /// marks its sale type as blank. Changes to the returned object are not kept by this
        /// method.
        /// </summary>
        private UIPrintInvoicesFilter GetEmailFilterCachedObject()
        {
            var filter = new UIPrintInvoicesFilter();
            filter = SessionStore.GetUpdatedIUIObject(StoreKeys.PrintInvoicesPrintEmailFilter, filter);
            filter.IsSaleTypeBlank = true;
            return filter;
        }
        
        /// <summary>
        /// Backing field for CompanyDefaultFormClientService. It is created on demand, or can be
        /// replaced through the setter.
        /// </summary>
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;
        
        #region LastUsedForm caching methods

        /// <summary>
        /// Each of these three properties reads or writes the service straight away, using the
        /// sales type the filter has at that moment. No value is cached in this class.
        /// </summary>
        private string LastUsedPackingSlipForm
        {
            get
            {
                return GetStoredLastUsedFormsValueByFilterForPackingSlipForm(PrintStatementsFilter.SalesTypesDetailed);
            }

            set
            {
                SetStoredLastUsedFormsValueByFilterForPackingSlipForm(PrintStatementsFilter.SalesTypesDetailed, value);
            }
        }

        private string LastUsedInvoiceForm
        {
            get
            {
                return GetStoredLastUsedFormsValueByFilter(PrintStatementsFilter.SalesTypesDetailed);
            }

            set
            {
                SetStoredLastUsedFormsValueByFilter(PrintStatementsFilter.SalesTypesDetailed, value);
            }
        }

        private string LastUsedLabelForm
        {
            get
            {
                return GetStoredLastUsedFormsValueByFilterForLabels(PrintStatementsFilter.SalesTypesDetailed);
            }

            set
            {
                SetStoredLastUsedFormsValueByFilterForLabels(PrintStatementsFilter.SalesTypesDetailed, value);
            }
        }

        /// <summary>
        /// Lazily builds the service from the current Context unless one was assigned through the
        /// setter.
        /// </summary>
        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            get
            {
                return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context));
            }
            set
            {
                _companyDefaultFormClientService = value;
            }
        }

        /// <summary>
        /// A main sales type and its packing-slip variant share one stored slot. For example, Order
        /// and InvoiceOrderPackingSlip both use OrderPackingSlip. Quote and the label types have no
        /// slot and return null.
        /// </summary>
        public string GetStoredLastUsedFormsValueByFilterForPackingSlipForm(SalesTypesDetailed salesType)
        {
            switch (salesType)
            {
                case SalesTypesDetailed.Invoice:
                case SalesTypesDetailed.InvoicePackingSlip:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.InvoicePackingSlip);
                case SalesTypesDetailed.Order:
                case SalesTypesDetailed.InvoiceOrderPackingSlip:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.OrderPackingSlip);
                case SalesTypesDetailed.CashSale:
                case SalesTypesDetailed.CashSalePackingSlip:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.CashSalePackingSlip);
            }

            return null;
        }

        /// <summary>
        /// Writes to the same slots the getter reads. Sales types without a slot are ignored, so
        /// nothing is stored for them.
        /// </summary>
        public void SetStoredLastUsedFormsValueByFilterForPackingSlipForm(SalesTypesDetailed salesType, string value)
        {
            switch (salesType)
            {
                case SalesTypesDetailed.Invoice:
                case SalesTypesDetailed.InvoicePackingSlip:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.InvoicePackingSlip, value);
                    break;
                case SalesTypesDetailed.Order:
                case SalesTypesDetailed.InvoiceOrderPackingSlip:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.OrderPackingSlip, value);
                    break;
                case SalesTypesDetailed.CashSale:
                case SalesTypesDetailed.CashSalePackingSlip:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.CashSalePackingSlip, value);
                    break;
            }
        }

        /// <summary>
        /// A main sales type and its label variant share one stored slot. For example, CashSale and
        /// CashSaleLabel both use CashSaleLabel. The packing-slip types return null.
        /// </summary>
        public string GetStoredLastUsedFormsValueByFilterForLabels(SalesTypesDetailed salesType)
        {
            switch (salesType)
            {
                case SalesTypesDetailed.Invoice:
                case SalesTypesDetailed.ItemLabel:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.InvoiceLabel);
                case SalesTypesDetailed.Order:
                case SalesTypesDetailed.OrderLabel:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.OrderLabel);
                case SalesTypesDetailed.CashSale:
                case SalesTypesDetailed.CashSaleLabel:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.CashSaleLabel);
                case SalesTypesDetailed.Quote:
                case SalesTypesDetailed.QuoteLabel:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.QuoteLabel);
            }

            return null;
        }

        /// <summary>
        /// Writes to the same label slots the getter reads. Any other sales type is ignored.
        /// </summary>
        public void SetStoredLastUsedFormsValueByFilterForLabels(SalesTypesDetailed salesType, string value)
        {
            switch (salesType)
            {
                case SalesTypesDetailed.Invoice:
                case SalesTypesDetailed.ItemLabel:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.InvoiceLabel, value);
                    break;
                case SalesTypesDetailed.Order:
                case SalesTypesDetailed.OrderLabel:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.OrderLabel, value);
                    break;
                case SalesTypesDetailed.CashSale:
                case SalesTypesDetailed.CashSaleLabel:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.CashSaleLabel, value);
                    break;
                case SalesTypesDetailed.Quote:
                case SalesTypesDetailed.QuoteLabel:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.QuoteLabel, value);
                    break;
            }
        }

        /// <summary>
        /// Only the four main sales types have an invoice-form slot. Labels and packing slips
        /// return null, which SetPrintParametersFilter then treats as a name that never matches.
        /// </summary>
        public string GetStoredLastUsedFormsValueByFilter(SalesTypesDetailed salesType)
        {
            switch (salesType)
            {
                case SalesTypesDetailed.Invoice:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.Invoice);
                case SalesTypesDetailed.Order:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.Order);
                case SalesTypesDetailed.CashSale:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.CashSale);
                case SalesTypesDetailed.Quote:
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.Quote);
            }

            return null;
        }

        /// <summary>
        /// Writes to the same four slots. Other sales types are ignored, so nothing is stored for
        /// them.
        /// </summary>
        public void SetStoredLastUsedFormsValueByFilter(SalesTypesDetailed salesType, string value)
        {
            switch (salesType)
            {
                case SalesTypesDetailed.Invoice:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.Invoice, value);
                    break;
                case SalesTypesDetailed.Order:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.Order, value);
                    break;
                case SalesTypesDetailed.CashSale:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.CashSale, value);
                    break;
                case SalesTypesDetailed.Quote:
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.Quote, value);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Sends the checked time-billing rows to payment identification on a background task. The
        /// lambda returns a Task, so StartNew gives a Task&lt;Task&gt;. The returned task completes
        /// once the lambda has finished, which includes the synchronous call to the helper.
        /// </summary>
        public Task DetectPaymentInformationAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    // Stops early when the helper says no identification is needed.
                    if (!PaymentIdentificationHelper.ShouldIdentifyPayment())
                    {
                        return Task.CompletedTask;
                    }

                    // Only checked rows whose source is TimeBilling take part. When there are
                    // none, nothing is sent.
                    var checkedItems = CheckedItems.OfType<UIPrintInvoicesSummary>().Where(x => x.Type == PrintSource.TimeBilling).ToList();
                    if (checkedItems.Count == 0)
                    {
                        return Task.CompletedTask;
                    }

                    // The name of the selected invoice template. When none is selected, it is the
                    // name of a new Attachment-type definition.
                    var content = GetTemplate()?.FormTemplateName;
                    var operation = new PaymentIdentificationContainer
                    {
                        Operation = PaymentIdentificationOperation.ActivityStatementList.ToString(),
                        Source = OperationSourceType.EmailWebFlow,
                        Resources = new List<IPaymentIdentificationResource>()
                    };

                    // One settings resource refers to all the distinct row ids. The loop below
                    // adds one statement resource per checked row. For example, three checked rows
                    // with ids 5, 7 and 7 give one settings resource for [5, 7] plus three
                    // statement resources.
                    var uniqueIds = checkedItems.Select(ci => ci.Id).Distinct().ToList();
                    operation.Resources.Add(new PaymentIdentificationResource
                    {
                        ResourceId = Guid.NewGuid().ToString(),
                        ResourceType = PaymentResourceType.SettingsConfiguration,
                        ContentType = ResourceContentType.Text,
                        Content = content,
                        RelatedRecordIds = uniqueIds
                    });

                    foreach (var item in checkedItems)
                    {
                        operation.Resources.Add(new PaymentIdentificationResource
                        {
                            ResourceId = Guid.NewGuid().ToString(),
                            ResourceType = PaymentResourceType.ActivityStatement,
                            ContentType = ResourceContentType.Text,
                            RelatedRecordIds = new List<int> { item.Id }
                        });
                    }

                    // The result is not used here. Any failure in this block is swallowed by the
                    // catch below.
                    PaymentIdentificationHelper.GetPaymentIdentificationResult(operation);
                }
                catch
                {
                    // ignored, not important for the process to survive if this fails
                }

                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Returns the business object of the selected invoice template. When no template is
        /// selected or it has no business object, a new Attachment-type definition is returned
        /// instead.
        /// </summary>
        private FormTemplateDefinition GetTemplate()
        {
            var template = new FormTemplateDefinition(FormTemplateType.Attachment);
            var formTemplateFacade = PrintStatementsFilter.SelectedTemplateDefinition;
            if (formTemplateFacade != null && formTemplateFacade.BusinessObject != null)
            {
                template = formTemplateFacade.BusinessObject;
            }
            return template;
        }
        #endregion
    }
}
