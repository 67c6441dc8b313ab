/*
 * Lists print-advice summaries with checkboxes and hands the checked ones on for printing. The
 * list is fetched from the context using two filters: the email filter from the session store and
 * this controller's print filter. Any property change on the print filter resets the list, and the
 * checked ids are carried across the reload. The form template is chosen in two steps.
 * SetDefaultFormForType records a subcategory from the payment type, and SetFormTemplate then
 * loads that subcategory's templates and picks the last-used form stored for the payment type, or
 * else the first template. SetDefaultFormForType therefore has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Core;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.DTO;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class PrintAdvicesPrintingController : PrintAdvicesControllerBase<IPresentationPrintEmailService,
                                                                                IPrintAdvicesSummary,
                                                                                UIPrintAdvicesSummary>, ICheckedItemController, ICompanyDefaultFormController
    {
        /// <summary>
        /// Cached after its first read. It carries the change handler that resets the list.
        /// </summary>
        private UIPrintAdvicesFilter _printAdvicesFilter;
        /// <summary>
        /// Ids of the checked rows saved just before a reset. The next list load consumes them and
        /// sets this back to null.
        /// </summary>
        private List<int> _oldCheckedItemsId;

        private UIPrintAdvicesEmailFilter GetPrintAdvicesEmailFilterObject()
        {
            var printAdvicesEmailFilter = new UIPrintAdvicesEmailFilter();
            // Not cached: each call builds a new default instance and passes it to the session
            // store lookup under the email filter key.
            printAdvicesEmailFilter = SessionStore.GetUpdatedIUIObject<UIPrintAdvicesEmailFilter>(StoreKeys.PrintAdvicesEmailFilter, printAdvicesEmailFilter);
            return printAdvicesEmailFilter;
        }


        public UIPrintAdvicesFilter PrintAdvicesFilter
        {
            get
            {
                if (_printAdvicesFilter == null)
                {
                    _printAdvicesFilter = new UIPrintAdvicesFilter();
                    // The handler goes on the filter the session lookup hands back, and the payment
                    // type set below comes from EntInfo, falling back to cheque.
                    _printAdvicesFilter = SessionStore.GetUpdatedIUIObject<UIPrintAdvicesFilter>(StoreKeys.PrintAdvicesFilter, _printAdvicesFilter);
                    // The handler is attached before PaymentType is set, so any change
                    // notification raised by that assignment already triggers ResetData.
                    _printAdvicesFilter.UIPropertyChanged += Filter_PropertyChanged;
                    _printAdvicesFilter.PaymentType = GetPaymentType(EntInfo, PaymentTypeFilter.Cheque);
                }
                return _printAdvicesFilter;
            }
            set { _printAdvicesFilter = value; }
        }

        /// <summary>
        /// A cast, so it throws InvalidCastException if the base context is another type.
        /// </summary>
        public PrintAdvicesEmailContext Context => (PrintAdvicesEmailContext)base.Context;

        /// <summary>
        /// Returns only the data list items that have been checked
        /// </summary>
        public IEnumerable<IUICheckable> CheckedItems
        {
            get
            {
                // A lazy query: it runs again on each enumeration and reflects the current Checked
                // flags.
                return DataList.Cast<IUICheckable>().Where(s => s.Checked);
            }
        }

        private void Filter_PropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Passes true for repopulateOnly.
            this.ResetData(true);
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            if (IsDataListLoaded)
            {
                // Saved only when a list is loaded. Otherwise the field keeps whatever it held
                // before.
                _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
            }

            base.OnResetData(repopulateOnly);
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIPrintAdvicesSummary, IPrintAdvicesSummary> list)
        {
            base.OnAfterDataListLoaded(list);
            if (_oldCheckedItemsId != null)
            {
                // Rows whose Id was checked before the reset are checked again. For example, if
                // Ids 3 and 7 were checked and only 7 is still returned, only row 7 ends up
                // checked.
                foreach (var item in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
                {
                    item.Checked = true;
                }
                // Cleared so a later load that follows no reset does not re-check rows.
                _oldCheckedItemsId = null;
            }
        }

        protected override IEnumerable<IPrintAdvicesSummary> GetDataObjectList()
        {
            var container = Context.GetPrintAdvicesBothContainer(GetPrintAdvicesEmailFilterObject().ConvertToDTO(), PrintAdvicesFilter.ConvertToDTO());
            // A null container gives a null list instead of throwing.
            return container?.PrintAdvicesSummary;
        }

        List<string> _printPropertyList;

        /// <summary>
        /// The three remittance-advice subcategory names, built on first read and then reused.
        /// </summary>
        public List<string> PropertyNameStringList
        {
            get
            {
                if (_printPropertyList == null)
                {
                    _printPropertyList = new List<string>()
                        {
                            FormSubCategories.PrintEFTRemittanceAdvice.ToString(),
                            FormSubCategories.PrintChequeRemittanceAdvice.ToString(),
                            FormSubCategories.PrintRemittanceAdvice.ToString()
                        };
                }
                return _printPropertyList;
            }
        }

        /// <summary>
        /// Returns the same value and localised-text pairs for every PaymentTypeFilter value.
        /// </summary>
        public object GetCardSearchTypesList()
        {
            var mlist = new List<KeyValuePair<PaymentTypeFilter, string>>();

            var me = Enum.GetValues(typeof(PaymentTypeFilter));

            foreach (PaymentTypeFilter elementType in me)
            {
                mlist.Add(new KeyValuePair<PaymentTypeFilter, string>(elementType, elementType.GetLocalisedText(ProductProfile)));
            }

            return mlist;
        }

        /// <summary>
        /// Holds the enum's default value until SetDefaultFormForType assigns it. SetFormTemplate
        /// loads its templates from this field.
        /// </summary>
        private FormSubCategories _subcategory;

       

        public void SetDefaultFormForType()
        {
            switch (PrintAdvicesFilter.PaymentType)
            {
                case PaymentTypeFilter.EFT:
                    _subcategory = FormSubCategories.PrintEFTRemittanceAdvice;
                    break;
                case PaymentTypeFilter.Cheque:
                    _subcategory = FormSubCategories.PrintChequeRemittanceAdvice;
                    break;
                case PaymentTypeFilter.All:
                    _subcategory = FormSubCategories.PrintRemittanceAdvice;
                    break;
                default:
                    // An unknown payment type leaves the previous subcategory in place.
                    return;
            }
        }

        /// <summary>
        /// Used to set the default form 
        /// </summary>
        public void SetFormTemplate()
        {
            try
            {
                // Suppressed so that assigning FormTemplateDefinition below does not reset the
                // list. The finally block turns it back on for every exit, including the early
                // returns.
                PrintAdvicesFilter.SuppressUIPropertyChanged = true;
                var lastUsedForm = LastUsedForm;

                // no need to reset the forms, when the users selected form is showing
                if (PrintAdvicesFilter.FormTemplateDefinition != null &&
                     PrintAdvicesFilter.FormTemplateDefinition.FormTemplateName == lastUsedForm)
                {
                    return;
                }

                // Empty if SetDefaultFormForType has not set a subcategory that has templates.
                var templates = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Banking, _subcategory).ToList();

                if (!templates.Any())
                {
                    // With no templates, the current template selection is kept.
                    return;
                }

                // Reads LastUsedForm again rather than reusing the local copy. If no template
                // carries that name, the first template is selected.
                var getLastUsedForm = templates.FirstOrDefault(t => t.FormTemplateName == LastUsedForm)
                                      ?? templates.FirstOrDefault();
                var uiTemplate = this.ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(getLastUsedForm);
                PrintAdvicesFilter.FormTemplateDefinition = uiTemplate;
            }
            finally
            {
                PrintAdvicesFilter.SuppressUIPropertyChanged = false;
            }
        }

        public void UpdateFilter(UIPrintAdvicesFilter filter)
        {
            // Copies the incoming filter's values first, so the LastUsedForm setter stores under
            // the new payment type.
            PrintAdvicesFilter.UpdateFilter(filter);
            // Needs a template to be set on the filter after the copy, because the name is read
            // from it.
            LastUsedForm = PrintAdvicesFilter.FormTemplateDefinition.FormTemplateName;
            
            // Uses != on the two definition objects. Only when they differ does it re-run the
            // template selection.
            if (PrintAdvicesFilter.FormTemplateDefinition != filter.FormTemplateDefinition)
            {
                SetFormTemplate();
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // In the email context nothing is added to the container, not even by the base class.
            if (Context.IsPrintAdvicesEmailContext)
            {
                return;
            }
            base.SetContainerWithObjectsToProcess(container, results);

            var bothContainer = container as IPrintAdvicesEmailContainer;
            if (bothContainer == null)
            {
                // Containers of any other type get only what the base class adds.
                return;
            }
            // Converts the payment type to the container's own enum. Any value outside these three
            // leaves the container's setting unchanged.
            if (PrintAdvicesFilter.PaymentType == PaymentTypeFilter.Cheque)
            {
                bothContainer.PrintAdvicesEmailPaymentTypeFilter = PrintAdvicesEmailPaymentTypeFilter.Cheque;
            }
            else if (PrintAdvicesFilter.PaymentType == PaymentTypeFilter.EFT)
            {
                bothContainer.PrintAdvicesEmailPaymentTypeFilter = PrintAdvicesEmailPaymentTypeFilter.EFT;
            }
            else if (PrintAdvicesFilter.PaymentType == PaymentTypeFilter.All)
            {
                bothContainer.PrintAdvicesEmailPaymentTypeFilter = PrintAdvicesEmailPaymentTypeFilter.All;
            }

            var checkedItemsBO = new List<IPrintAdvicesSummary>();
            // Only the business objects of checked rows are passed on.
            DataList.Where(x => x.Checked).ForEach(x =>
            {
                checkedItemsBO.Add(x.BusinessObject);
            });

            bothContainer.PrintAdvicesSummary = checkedItemsBO;

            bothContainer.PrintingDocumentAction = DocumentAction.Printing;
            // May be null, in which case only the filter's validation results are added.
            var validationResultsLocal = this.DataRecord;
            if (validationResultsLocal != null)
            {
                results.AddRange(validationResultsLocal.ValidationResultsLocal());
            }
            results.AddRange(PrintAdvicesFilter.ValidationResults());
        }

        /// <summary>
        /// False when company preferences are missing, and true only when they exist and forbid
        /// changeable transactions.
        /// </summary>
        public bool TransactionsCantBeChanged => CompanyPreferences != null &&
                                                            !CompanyPreferences.ChangeableTransactions;



        /// <summary>
        /// Stored per payment type: EFT and Cheque each use their own key, and All or any other
        /// value uses the All key.
        /// </summary>
        private string LastUsedForm
        {
            get
            {
                var formType = PrintAdvicesFilter.PaymentType;
                switch (formType)
                {
                    case PaymentTypeFilter.EFT:
                        return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.ReceivablesPrintEFTRemittanceAdvice);

                    case PaymentTypeFilter.Cheque:
                        return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.ReceivablesPrintRemittanceAdviceCheque);

                    default:
                        return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.ReceivablesPrintRemittanceAdviceAll);
                }
            }
            // Writes under the current payment type, so the payment type must be updated before
            // this is set.
            set
            {
                var formType = PrintAdvicesFilter.PaymentType;
                switch (formType)
                {
                    case PaymentTypeFilter.EFT:
                        CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.ReceivablesPrintEFTRemittanceAdvice, value);
                        break;
                    case PaymentTypeFilter.Cheque:
                        CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.ReceivablesPrintRemittanceAdviceCheque, value);
                        break;
                    default:
                        CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.ReceivablesPrintRemittanceAdviceAll, value);
                        break;
                }
            }
        }


        

        private ICompanyDefaultFormClientService _peferencesCustomFormClientService;
        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            // Created from Context on first use. The setter can replace it before or after that.
            get => _peferencesCustomFormClientService ??
                   (_peferencesCustomFormClientService = new CompanyDefaultFormClientService(Context));
            set => _peferencesCustomFormClientService = value;
        }

        public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            // Passes straight through to the client service.
            return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(formType, formName);
        }

        public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(formType, formName);
        }
    }
}
