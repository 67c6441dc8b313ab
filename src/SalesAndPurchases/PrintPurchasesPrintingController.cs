/*
 * Drives a print list of purchase order summaries. A lazily built filter, restored from the
 * session store and seeded with the container's current purchase type, decides which summaries are
 * queried. Any filter change except the copy count re-queries, and rows checked before a re-query
 * are checked again by id. The purchase type picks both the form sub-category and the company
 * default form slot that holds the last used template. On processing, only checked, saveable rows
 * are sent for printing, and nothing is sent in an email context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Reporting.Printing;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Print;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.PrintandEmail;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.Model.Facades.Setup.Preferences;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    public class PrintPurchasesPrintingController : BaseControllerBusinessObject<IPresentationPrintEmailService, IPrintPurchasesSummary, UIPrintPurchasesSummary>, ICheckedItemController, ICompanyDefaultFormController
    {
        /// <summary>
        /// Ids of rows checked just before a reset, reapplied once the reloaded list arrives; null
        /// when there is nothing to restore.
        /// </summary>
        private List<int> _oldCheckedItemsId;

        public new PrintPurchasesContext Context
        {
            get { return (PrintPurchasesContext)base.Context; }
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // The ids must be captured before the base reset, and only a loaded list has any
            // checked rows to keep.
            if (IsDataListLoaded)
            {
                //Store the list to remember the checked record
                _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
            }
            base.OnResetData(repopulateOnly);
        }

        protected override void OnAfterDataListLoaded(Model.Facades.Base.UIModelList<UIPrintPurchasesSummary, IPrintPurchasesSummary> list)
        {
            base.OnAfterDataListLoaded(list);

            if (_oldCheckedItemsId != null)
            {
                // Rows are matched by Id: if rows 4 and 9 were checked and the new query returns 9
                // and 12, only 9 is checked again.
                foreach (var Item in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
                {
                    Item.Checked = true;
                }
                // Cleared so a later load does not re-check the same ids.
                _oldCheckedItemsId = null;
            }
        }

        private UIPrintPurchasesFilter GetEmailFilterCachedObject()
        {
            var filter = new UIPrintPurchasesFilter();
            // Each call builds a fresh filter and uses what the session store returns for it under
            // the print column filter key.
            filter = SessionStore.GetUpdatedIUIObject(StoreKeys.PurchaseOrderPrintColFilter, filter);

            return filter;
        }



        private UIPrintPurchasesFilter _printPurchasesFilter;
        /// <summary>
        /// Set only by ResetFormTemplateType and read by SetFormTemplate, so that method must run
        /// after the purchase type changes and before a template is chosen.
        /// </summary>
        private FormSubCategories _subCategory;
        /// <summary>
        /// Created from the context on first use unless a service is assigned through the property.
        /// </summary>
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;
        public UIPrintPurchasesFilter PrintPurchasesFilter
        {
            get
            {
                // Built only once; IsBlankType is held true while the sample container is queried
                // and then set false on every read, including this first one.
                if (_printPurchasesFilter == null)
                {
                    _printPurchasesFilter = new UIPrintPurchasesFilter();
                    _printPurchasesFilter.SetContext(Context);
                    _printPurchasesFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.PurchaseOrderPrintFilter, _printPurchasesFilter);
                    _printPurchasesFilter.IsBlankType = true;
                    var emailUiFilter = GetEmailFilterCachedObject();
                    // This container is fetched only to read its current purchase type; if none
                    // comes back, the type restored from the session is kept.
                    IPrintPurchasesContainer sampleContainer = Context.GetPrintPurchasesContainer(_printPurchasesFilter.ConvertToDtO(), emailUiFilter.ConvertToDtO());
                    if (sampleContainer != null)
                    {
                        _printPurchasesFilter.PurchaseType = sampleContainer.CurrentPrintPurchaseType;
                    }
                    // Subscribed only when the filter is first built, so later reads add no
                    // duplicate handler; a filter assigned through the setter is not subscribed.
                    _printPurchasesFilter.UIPropertyChanged += Filter_PropertyChanged;
                }
                _printPurchasesFilter.IsBlankType = false;
                return _printPurchasesFilter;
            }
            set
            {
                _printPurchasesFilter = value;
            }
        }

        public UIPrintPurchasesFilter ClonePrintPurchasesFilter()
        {
            var filter = new UIPrintPurchasesFilter();
            filter.SetContext(Context);
            // Reading PrintPurchasesFilter here builds the live filter first if it does not exist
            // yet.
            return filter.Clone(PrintPurchasesFilter);
        }

        private void Filter_PropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Yes I know this is ugly but this filter forces a re-query if you change the filter to print it.
            // This filter does not require a re-query because when you change it it does not change the requery
			if (e.PropertyName == "PrintNCopiesOfEach")
			{
				return;
			}

			// Any other property change re-queries, and the reset path also records the checked
			// ids through OnResetData.
			ResetData(true);
        }

        public IEnumerable<IUICheckable> CheckedItems
        {
            // Evaluated on each enumeration, so it reflects the check state at the moment it is
            // read.
            get { return DataList.Cast<IUICheckable>().Where(s => s.Checked); }
        }
       

        protected override IEnumerable<IPrintPurchasesSummary> GetDataObjectList()
        {
            // Reads the backing field, not the property, so the filter must already have been
            // built through PrintPurchasesFilter.
            var printFilter = _printPurchasesFilter.ConvertToDtO();
            var emailUiFilter = GetEmailFilterCachedObject();
            IPrintPurchasesContainer container = Context.GetPrintPurchasesContainer(printFilter, emailUiFilter.ConvertToDtO());

            if (container == null)
                return null;

           return container.PrintSummaryForPurchaseOrders;
        }

        public object GetPurchaseTypeList()
        {
            var purchaseTypeList = new List<KeyValuePair<PurchaseType, string>>();
            // Every PurchaseType value is paired with its localised text, in the order
            // Enum.GetValues returns them, which is by underlying value.
            foreach (PurchaseType value in Enum.GetValues(typeof(PurchaseType)))
            {
                purchaseTypeList.Add(new KeyValuePair<PurchaseType, string>(value, value.GetLocalisedText(ProductProfile)));
            }
            return purchaseTypeList;
        }

        public void ResetFormTemplateType()
        {
            // Only the three order types map to a sub-category; any other type throws and leaves
            // the previous sub-category in place.
            switch (PrintPurchasesFilter.PurchaseType)
            {
                case PurchaseType.OrderBehind:
                    _subCategory = FormSubCategories.OrderBehind;
                    break;
                case PurchaseType.OrderToBeBilled:
                    _subCategory = FormSubCategories.OrderToBeBilled;
                    break;
                case PurchaseType.OrderToBeDelivered:
                    _subCategory = FormSubCategories.OrderToBeDelivered;
                    break;
                default:
                    throw new Exception("NotAvailable");
            }
        }


        public void SetFormTemplate()
        {
            try
            {
                // Change notifications stay suppressed while the selected form is set, and the
                // finally block turns them back on for every exit, including both early returns.
                PrintPurchasesFilter.SuppressUIPropertyChanged = true;

                var previousPageSelection = LastUsedForm;

                // The selection is left alone when the form already chosen is the one stored as
                // last used for this purchase type.
                if (PrintPurchasesFilter.SelectedFormforCheque != null &&
                    PrintPurchasesFilter.SelectedFormforCheque.FormTemplateName == previousPageSelection)
                    return;

                var formTemplateDefinitions =
                  RFFactory.GetFormsFactory()
                                   .GetFormTemplateDefinitions(
                                       FormCategories.PurchaseForms, _subCategory)
                                   .ToList();

                if (!formTemplateDefinitions.Any()) return;

                // Prefers the template named as last used, otherwise the first one: with
                // definitions A and B, a last used B picks B, while a last used C picks A.
                var formTemplateDefinition = formTemplateDefinitions.FirstOrDefault(t => t.FormTemplateName == LastUsedForm)
                                             ?? formTemplateDefinitions.FirstOrDefault();

                PrintPurchasesFilter.SelectedFormforCheque = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(formTemplateDefinition);
            }
            finally
            {
                PrintPurchasesFilter.SuppressUIPropertyChanged = false;
            }
            
        }


        public void UpdateFilter(UIPrintPurchasesFilter filter)
        {
            PrintPurchasesFilter.UpdateFilter(filter);

            // SelectedFormforCheque must be set by now, since its name is read directly; the name
            // is stored under the purchase type the filter has after the update.
            LastUsedForm = PrintPurchasesFilter.SelectedFormforCheque.FormTemplateName;

            // When the live filter's selected form differs from the one passed in, SetFormTemplate
            // chooses again for the current type.
            if (PrintPurchasesFilter.SelectedFormforCheque != filter.SelectedFormforCheque)
                SetFormTemplate();
        }

        protected override void SetContainerWithObjectsToProcess(Huxley.API.Core.IObjectContainer container, List<API.Base.IUIValidationResult> results)
        {
            // In an email context nothing is added to the container, not even by the base step.
            if (Context.IsEmailContext) //Print From Email Form
                return;

            base.SetContainerWithObjectsToProcess(container, results);
            IPrintPurchasesContainer printPurchasesContainer = container as IPrintPurchasesContainer;
            if (printPurchasesContainer == null)
                return;

            printPurchasesContainer.CurrentDocumentAction = DocumentAction.Print;

            // Both lists are replaced with empty ones so the container carries only this run's
            // rows; the email list stays empty when printing.
            printPurchasesContainer.EmailSummaryForPurchaseOrders = new List<IPrintPurchasesEmailSummary>();
            printPurchasesContainer.PrintSummaryForPurchaseOrders = new List<IPrintPurchasesSummary>();

            // set container's Item list.
            foreach (UIPrintPurchasesSummary item in DataList)
            {
                // if item has nothing to save...
                if (!item.CanPerformSave)
                    continue;

                // A row is printed only if it is both saveable and checked.
                if (!item.Checked)
                    continue;

                printPurchasesContainer.PrintSummaryForPurchaseOrders.Add(item.BusinessObject);
                // Validation comes from the business object here, whereas CommentController checks
                // the UI record.
                if (item.BusinessObject is IUIValidatableLocal)
                {
                    results.AddRange(((IUIValidatableLocal) item.BusinessObject).ValidationResultsLocal());
                }
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            // Every row, checked or not, is marked clean after a successful print.
            foreach (UIPrintPurchasesSummary printSales in DataList)
            {
                printSales.ResetIsDirty();
            }
        }

        /// <summary>
        /// Reads and writes the stored form name for the filter's current purchase type, so
        /// changing the type switches which slot is used.
        /// </summary>
        private string LastUsedForm
        {
            get { return GetStoredLastUsedFormByStatementType(PrintPurchasesFilter.PurchaseType); }
            set { SetStoredLastUsedFormByStatementType(PrintPurchasesFilter.PurchaseType, value); }
        }

        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            get { return (_companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context))); }
            set { _companyDefaultFormClientService = value; }
        }
        public string GetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType)
        {
            return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType);
        }

        public void SetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType, string value)
        {
            CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType, value);
        }
        public string GetStoredLastUsedFormByStatementType(PurchaseType purchaseType)
        {
            // OrderToBeBilled and any other type share the PurchaseTobeBilled slot; the setter
            // below uses the same mapping, so a name written for a type is read back from the same
            // slot.
            switch (purchaseType)
            {
                case PurchaseType.OrderBehind:
                    return GetStoredLastUsedForm(CompanyDefaultFormType.PurchaseOrderOutstanding);
                case PurchaseType.OrderToBeDelivered:
                    return GetStoredLastUsedForm(CompanyDefaultFormType.PurchaseTobeDelivered);
                default:
                    return GetStoredLastUsedForm(CompanyDefaultFormType.PurchaseTobeBilled);
            }
        }

        public void SetStoredLastUsedFormByStatementType(PurchaseType purchaseType, string value)
        {
            switch (purchaseType)
            {
                case PurchaseType.OrderBehind:
                    SetStoredLastUsedForm(CompanyDefaultFormType.PurchaseOrderOutstanding, value);
                    break;
                case PurchaseType.OrderToBeDelivered:
                    SetStoredLastUsedForm(CompanyDefaultFormType.PurchaseTobeDelivered, value);
                    break;
                default:
                    SetStoredLastUsedForm(CompanyDefaultFormType.PurchaseTobeBilled, value);
                    break;
            }
        }

    }
}
