/*
 * Drives a screen that lists statement recipients, lets the user check rows and edit each row's
 * address, subject and message, and then emails the statements. The statement filter is built
 * lazily from the session store. Any change to it validates the filter and reloads the list.
 * Before a reload, the checked row ids and any dirty or checked rows are cached, and after the
 * load they are written back onto the new rows. Sending collects the checked rows into
 * EmailSentItems and then calls SaveChanges; the overridden container hook adds those rows'
 * business objects to the save container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Banking;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.RF.API;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Statements;
using VALNEVIK.Huxley.RF.Framework;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.Utilities;
using FormTemplates = VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class PrintStatementsEmailController : BaseControllerBusinessObject<IPresentationPrintEmailService, IPrintStatementsEmailSummary, UIPrintStatementsEmailSummary>, 
        ICheckedItemController, ICompanyDefaultFormController
    {
        /// <summary>
        /// Attachment file name used for every statement PDF, in both SendOnlineEmails and
        /// SendEmails.
        /// </summary>
        private const string StmntAttachmentName = "EStatement.pdf";

        /// <summary>
        /// Keys of the notification property dictionary built in GetEmailProperties.
        /// </summary>
        public const string StatmentTypePropertyName = "StatementType";
        public const string FromDatePropertyName = "fromDate";
        public const string ToDatePropertyName = "toDate";
        public const string IncludeInvoicesToStmntDatePropertyName = "IncludeInvoicesUpToStatementDate";
        public const string AddFinanceChargesToAmountDuePropertyName = "AddFinanceChargesToAmountDue";
        public const string ItemizedPaymentDetailsForEachInvoicePropertyName = "ItemizedPaymentDetailsForEachInvoice";

        /// <summary>
        /// Backing field for PrintStatementsFilter; stays null until the getter first builds it.
        /// </summary>
        private UIPrintStatementsFilter _printStatementsFilter;
        /// <summary>
        /// Ids of rows to check once the next data list load finishes. It is set from a card
        /// parameter or in OnResetData, and cleared in OnAfterDataListLoaded after use.
        /// </summary>
        private List<int> _oldCheckedItemsId;
        /// <summary>
        /// Edited or checked rows from before a reload, keyed by summary Id.
        /// OnDataListLoadCompleted copies their values onto the reloaded rows and then rebuilds
        /// this cache.
        /// </summary>
        private Dictionary<int, UIPrintStatementsEmailSummary> _summariesBeforeUpdate;
        /// <summary>
        /// Set only by SetDefaultFormForType and read by SetPrintStatementsFilter to query
        /// templates, so SetDefaultFormForType must run first.
        /// </summary>
        private FormTemplates.FormSubCategories _subcat;
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;
        private INotificationHelper _notificationHelper;

        /// <summary>
        /// When false, SetContainerWithObjectsToProcess returns without adding anything to the
        /// container.
        /// </summary>
        public bool isTabActivated { get; set; }

        public PrintStatementsEmailController()
        {
            LoadDataOnBackgroundWorker = true;
            // Runs after each background load, restoring cached edits and default subject and
            // message text.
            OnDataListLoadCompleted += PrintStatementsEmailController_OnDataListLoadCompleted;
        }

        public IPrintStatementContext Context
        {
            // Yields null when the base context does not implement IPrintStatementContext.
            get { return base.Context as IPrintStatementContext; }
        }

        public UIPrintStatementsFilter PrintStatementsFilter
        {
            get
            {
                // The filter is built only once; later reads skip this block and return the same
                // instance.
                if (_printStatementsFilter == null)
                {
                    _printStatementsFilter = new UIPrintStatementsFilter();
                    _printStatementsFilter.SetContext(Context);
                    // The object returned from the session store replaces the new instance, so the
                    // handler below is attached to the object that is actually kept.
                    _printStatementsFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.RecentlyUsedPrintStatementsFilter,
                                                                            _printStatementsFilter);
                    _printStatementsFilter.IsBlankType = true; //This has to be set in case of a blank statement type
                    //--> If this is the case we will skip going to the Database altogether
                    var statementsFilter = GetPrintFilter();
                    statementsFilter.IsBlankType = true;
                    var printContainer = Context.GetPrintEmailStatement(statementsFilter.ConvertToDTO(), _printStatementsFilter.ConvertToDTO());

                    if (printContainer != null)
                    {
                        // When no type comes back, GetValueOrDefault yields zero, and that zero is
                        // cast to a StatementTypeFilter value.
                        _printStatementsFilter.StatementType = (StatementTypeFilter) printContainer.CurrentEmailStatementType.GetValueOrDefault();
                    }

                    statementsFilter.IsBlankType = false;
                    // The handler is attached after StatementType is assigned, so that assignment
                    // does not trigger a validate and reload. The card assignment below comes
                    // after it.
                    _printStatementsFilter.UIPropertyChanged +=
                        FilterPropertyChanged;
                    //check for card in parameter
                    if (EntInfo.Parameters != null)
                    {
                        // Exactly one integer parameter is treated as a card id; any other
                        // parameter shape leaves the stored filter card unchanged.
                        if (EntInfo.Parameters.Length == 1) //from cardoverview
                        {
                            if (EntInfo.Parameters[0] is Int32)
                            {
                                var cardId = Convert.ToInt32(EntInfo.Parameters[0]);
                                ICardLookup cardLookup;
                                // If the lookup fails, nothing is pre-checked and OpenFromCards
                                // stays false.
                                if (Context.TryGetLookupObject(cardId, out cardLookup))
                                {
                                    var uiCard = ConstructUIModel<ICardLookup, UICardLookup>(cardLookup);
                                    SetupUIModel(uiCard);
                                    _printStatementsFilter.Card = uiCard;
                                    // The card's row is checked once the list loads, through
                                    // OnAfterDataListLoaded.
                                    _oldCheckedItemsId = new List<int>{cardId};
                                    OpenFromCards = true;
                                }
                            }
                        }
                    }
                }

                // Runs on every read, not only on the first, so callers always receive a filter
                // with the flag cleared.
                _printStatementsFilter.IsBlankType = false; //make sure not blank type list for future use of the printstatementsfilter object 
                return _printStatementsFilter;
            }
            // An object assigned here does not get FilterPropertyChanged attached, because only
            // the lazy build in the getter attaches it.
            set { _printStatementsFilter = value; }
        }

        public bool OpenFromCards { get; private set; }

        public IEnumerable<IUICheckable> CheckedItems
        {
            // Evaluated lazily, so the result reflects check states at the moment it is
            // enumerated.
            get { return DataList.Cast<IUICheckable>().Where(s => s.Checked); }
        }

        /// <summary>
        /// Filled only with items that were sent successfully, and cleared at the start of each
        /// send.
        /// </summary>
        private readonly IList<UIPrintStatementsEmailSummary> _emailSentItems = new List<UIPrintStatementsEmailSummary>();

        public IList<UIPrintStatementsEmailSummary> EmailSentItems
        {
            get { return _emailSentItems; }
        }

        /// <summary>
        /// Each filter property change revalidates the filter and repopulates the list through
        /// OnResetData.
        /// </summary>
        private void FilterPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            Validate(PrintStatementsFilter);
            ResetData(true);
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIPrintStatementsEmailSummary, IPrintStatementsEmailSummary> list)
        {
            base.OnAfterDataListLoaded(list);

            //check any id
            if (_oldCheckedItemsId != null)
            {
               // Example: if ids 5 and 9 were captured and the new list holds rows 5 and 7, only
               // row 5 becomes checked. Ids that are no longer present are ignored.
               foreach(var item in list.Where(a=>_oldCheckedItemsId.Contains(a.Id)))
                   item.Checked = true;

               // Cleared so that later loads do not check the same rows again.
               _oldCheckedItemsId = null;
            }
        }

        protected override IEnumerable<IPrintStatementsEmailSummary> GetDataObjectList()
        {
            // Unlike the query in the PrintStatementsFilter getter, IsBlankType is false here, so
            // real statement rows are requested.
            var printContainer = Context.GetPrintEmailStatement(GetPrintFilter().ConvertToDTO(), PrintStatementsFilter.ConvertToDTO());
            if (printContainer == null)
        	{
        		// No container means no rows for the base to load.
        		return null;
        	}

            // Rows are ordered by Payee.
            return from es in printContainer.EmailStatementList
                    orderby es.Payee
                    select es;
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // Before the first load there is nothing to capture, so an id set from the card
            // parameter is kept.
            if (IsDataListLoaded)
            {
                _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
            } 
            // Must run before the base reset, while DataList still holds the old rows whose edits
            // are being cached.
            UpdateCachedSummaries();
            
            base.OnResetData(repopulateOnly);
        }

        /// <summary>
        /// Merges rows into the cache by Id; a row already cached is overwritten by its newer
        /// instance.
        /// </summary>
        private void UpdateCachedSummaries()
        {
            if (_summariesBeforeUpdate == null)
            {
                _summariesBeforeUpdate = new Dictionary<int, UIPrintStatementsEmailSummary>();
            }

            // Rows that are clean and unchecked are not cached, so after reload they take fresh
            // values.
            foreach (var summary in DataList.Where(x => x.IsDirty || x.Checked))
            {
                if (!_summariesBeforeUpdate.ContainsKey(summary.Id))
                {
                    _summariesBeforeUpdate.Add(summary.Id, summary);
                }
                else
                {
                    _summariesBeforeUpdate[summary.Id] = summary;
                }
            }
        }

        private void PrintStatementsEmailController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            foreach (var uiPrintStmntEmail in DataList)
            {
                // The business object's body is used unless it is blank or whitespace, in which
                // case the company default statement body is used. The subject below follows the
                // same rule.
                uiPrintStmntEmail.Message = !String.IsNullOrWhiteSpace(uiPrintStmntEmail.BusinessObject.EmailBody)
                    ? uiPrintStmntEmail.BusinessObject.EmailBody
                    : CompanyPreferences.DefaultStatementEmailBody;

                uiPrintStmntEmail.Subject = !String.IsNullOrWhiteSpace(uiPrintStmntEmail.BusinessObject.EmailSubject)
                    ? uiPrintStmntEmail.BusinessObject.EmailSubject
                    : CompanyPreferences.DefaultStatementEmailSubject;

                UIPrintStatementsEmailSummary originalSummary;

                // A cached row overrides the values just set, so the user's edits survive the
                // reload.
                if(_summariesBeforeUpdate != null && _summariesBeforeUpdate.TryGetValue(uiPrintStmntEmail.Id, out originalSummary) && originalSummary != null)
                {
                    uiPrintStmntEmail.Checked = originalSummary.Checked;
                    uiPrintStmntEmail.Subject = originalSummary.Subject;
                    uiPrintStmntEmail.Message = originalSummary.Message;
                    uiPrintStmntEmail.SelectedEmailAddress = originalSummary.SelectedEmailAddress;
                    // If the old grid address equalled the card's selected address, the new row's
                    // selected address is taken, which picks up any card update. Otherwise the
                    // user's typed address is kept. Example: old selected "a", old grid "a" gives
                    // the new selected value; old grid "b" stays "b".
                    uiPrintStmntEmail.GridEmailAddress = originalSummary.CurrentSelectedEmailAddress ==
                                                          originalSummary.GridEmailAddress
                                                              ? uiPrintStmntEmail.CurrentSelectedEmailAddress
                                                              : originalSummary.GridEmailAddress;
                }
            }

            // The cache is discarded and rebuilt from the new list, so it then holds only dirty or
            // checked rows of the current list.
            _summariesBeforeUpdate = null;
            UpdateCachedSummaries();
        }

        /// <summary>
        /// One pair per enum member, in Enum.GetValues order, with the member as the value and its
        /// localised text as the display string.
        /// </summary>
        public object GetStatementTypeList()
        {
            var list = new List<KeyValuePair<StatementTypeFilter, string>>();
            foreach (StatementTypeFilter value in Enum.GetValues(typeof (StatementTypeFilter)))
            {
                var enumValue = value;
                list.Add(new KeyValuePair<StatementTypeFilter, string>(value, enumValue.GetLocalisedText(ProductProfile)));
            }
            return list;
        }

        /// <summary>
        /// Returns null for a null summary. The nth member in Enum.GetValues order gets
        /// EmailAddressN appended for n from 1 to 5, so the third member shows its text, a space
        /// and EmailAddress3. Any member after the fifth shows text only.
        /// </summary>
        public List<KeyValuePair<EmailAddressNames, string>> GetEmailAddressNamesList(UIPrintStatementsEmailSummary summary)
        {
            if (summary != null)
            {
                var emailAddressesOnCard = new Dictionary<int, string>();
                emailAddressesOnCard.Add(1, summary.EmailAddress1);
                emailAddressesOnCard.Add(2, summary.EmailAddress2);
                emailAddressesOnCard.Add(3, summary.EmailAddress3);
                emailAddressesOnCard.Add(4, summary.EmailAddress4);
                emailAddressesOnCard.Add(5, summary.EmailAddress5);

                var result = new List<KeyValuePair<EmailAddressNames, string>>();
                int number = 1;
                foreach (EmailAddressNames value in Enum.GetValues(typeof (EmailAddressNames)))
                {
                    if (emailAddressesOnCard.ContainsKey(number))
                    {
                        result.Add(new KeyValuePair<EmailAddressNames, string>(value,
                                                                               value.GetLocalisedText(ProductProfile) +
                                                                               " " + emailAddressesOnCard[number]));
                    }
                    else
                    {
                        result.Add(new KeyValuePair<EmailAddressNames, string>(value,
                                                                               value.GetLocalisedText(ProductProfile)));
                    }
                    number++;
                }
                return result;
            }
            return null;
        }

        public void UpdateEmailAddressOnCard(string emailAddress, int emailNumber, UIPrintStatementsEmailSummary summary)
        {
            // The summary records the new address only when the context reports success. That
            // recorded value is what OnDataListLoadCompleted compares against the grid address.
            if(Context.UpdateEmailAddressOnCard(emailAddress, emailNumber, summary.Id))
            {
                summary.CurrentSelectedEmailAddress = emailAddress;
            }
        }

        /// <summary>
        ///   Sets the default form for Statement Type
        /// </summary>
        public void SetDefaultFormForType()
        {
            // Only Customers and Suppliers map to a form subcategory; any other type throws.
            switch (PrintStatementsFilter.StatementType)
	        {
		        case StatementTypeFilter.Customers:
                    _subcat = FormTemplates.FormSubCategories.Statement;
                    break;
                case StatementTypeFilter.Suppliers: 
                    _subcat = FormTemplates.FormSubCategories.SupplierStatement ;
                    break;
		        default:
                    throw new Exception("NotAvailable");
	        }
        }

        /// <summary>
        ///  Set the last used form or the default form for the template type of Statements
        /// </summary>
        public void SetPrintStatementsFilter()
        {
            //supressUIproperty update until this function finishes
            try
            {
                // Suppressing change events stops the form assignment from triggering
                // FilterPropertyChanged and a reload. The finally block restores them even after
                // an early return or an exception.
                PrintStatementsFilter.SuppressUIPropertyChanged = true;
                var formName = LastUsedForm;
                // The last-used form is already selected, so nothing needs to change.
                if ((PrintStatementsFilter.SelectedFormforCheque != null) && (PrintStatementsFilter.SelectedFormforCheque.FormTemplateName == formName))
                    return;

                var templatesForcheck = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormTemplates.FormCategories.Cheques, _subcat).ToList();
                // With no templates, the current selection is left as it is.
                if (!templatesForcheck.Any()) return;

                //Select the default form if the last used form is not found
                var newCheckDefinition = templatesForcheck.FirstOrDefault(t => t.FormTemplateName == formName) ??
                                             templatesForcheck.FirstOrDefault();

                PrintStatementsFilter.SelectedFormforCheque = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(newCheckDefinition);
            }
            finally
            {
                PrintStatementsFilter.SuppressUIPropertyChanged = false;
            }
        }

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            // Reads the backing field directly, so the filter must already have been built through
            // the property.
            Validate(_printStatementsFilter);
            var validationResult = _printStatementsFilter.ValidationResults().ToList();

            foreach (UIPrintStatementsEmailSummary uiPrintStatementSummaryEmail in uiObjects)
            {
                // Only checked rows are required to have an address; unchecked rows with an empty
                // address pass.
                if (string.IsNullOrEmpty(uiPrintStatementSummaryEmail.GridEmailAddress) && uiPrintStatementSummaryEmail.Checked)
                {
                    IUIValidationResult invalidResult = new UIValidationResult((IUIValidatable)uiPrintStatementSummaryEmail, "GridEmailAddress", Severity.Error,
                        UIValidationCode.Required, null,
                        UIViewType.PrintStatementsFormView);

                    validationResult.Add(invalidResult);
                }
            }

            return validationResult;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Leaves the container untouched when the tab is not active.
            if (!isTabActivated)
            {
                this.isTabActivated = false;
                return;
            }
            base.SetContainerWithObjectsToProcess(container, results);

            //SaveChanges will call SaveChangePrevalidate then will pass the original object into the container
            var container2 = container as IPrintStatementContainer;
            if (container2 == null)
                return;

            //add results to handle the grid empty emailaddress validation for it to appear in the form validation alert
            IEnumerable<IUIValidationResult> result = SaveChangesPreValidateObjectsToSave(EmailSentItems);

            //add results to the given results
            results.AddRange(result);

            // Each sent item's business object is added to the container's statement list for
            // saving.
            EmailSentItems.ForEach(x => container2.EmailStatementList.Add(x.BusinessObject));
        }

        /// <summary>
        /// Reads from a different store key than the main filter; an empty instance is passed in
        /// and filled from the session.
        /// </summary>
        private UIPrintStatementsFilter GetPrintFilter()
        {
            var storedPrintStmntFilter = new UIPrintStatementsFilter();

            return SessionStore.GetUpdatedIUIObject(StoreKeys.RecentlyUsedPrintStatementsFilterSkipLoadData, storedPrintStmntFilter);
        }

        /// <summary>
        /// Update the properties of each email controller properties
        /// </summary>
        /// <param name="filter"></param>
        public void UpdateFilter(UIPrintStatementsFilter filter)
        {
            // Copies the given filter's values onto the current filter instance rather than
            // replacing it, so its event handler stays attached.
            PrintStatementsFilter.UpdateFilter(filter);
            //stores last used, when a form is selected
            if (PrintStatementsFilter.SelectedFormforCheque != null)
                LastUsedForm = PrintStatementsFilter.SelectedFormforCheque.FormTemplateName;
            // This is a reference comparison. No form, or a different form object, causes the
            // stored form to be selected again.
            if (PrintStatementsFilter.SelectedFormforCheque == null || PrintStatementsFilter.SelectedFormforCheque != filter.SelectedFormforCheque)
                SetPrintStatementsFilter();
        }

        /// <summary>
        /// Routes through the statement type: Suppliers use the PurchaseOrder slot and every other
        /// type uses the Invoice slot.
        /// </summary>
        private string LastUsedForm
        {
            get
            {
                return GetStoredLastUsedFormByStatementType(PrintStatementsFilter.StatementType);
            }
            set
            {
                SetStoredLastUsedFormByStatementType(PrintStatementsFilter.StatementType, value);
            }
        }

        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            // Built from Context on first use unless a service was assigned through the setter.
            get { return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context)); }
            set { _companyDefaultFormClientService = value; }
        }

        public string GetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType)
        {
            // Passes null as the second argument to the client service.
            return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType, null);
        }

        public void SetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType, string value)
        {
            CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType, value);
        }

        public string GetStoredLastUsedFormByStatementType(StatementTypeFilter statementTypeFilter)
        {
            // Example: Customers reads the Invoice slot and Suppliers reads the PurchaseOrder
            // slot.
            var lastUsedForm = statementTypeFilter == StatementTypeFilter.Suppliers 
                ? GetStoredLastUsedForm(CompanyDefaultFormType.PurchaseOrder) 
                : GetStoredLastUsedForm(CompanyDefaultFormType.Invoice);
            return lastUsedForm;
        }

        public void SetStoredLastUsedFormByStatementType(StatementTypeFilter statementTypeFilter, string value)
        {
            if (statementTypeFilter == StatementTypeFilter.Suppliers)
            {
                SetStoredLastUsedForm(CompanyDefaultFormType.PurchaseOrder, value);
            }
            else
            {
                SetStoredLastUsedForm(CompanyDefaultFormType.Invoice, value);
            }
        }

        internal void InjectNotificationHelper(INotificationHelper notificationHelper)
        {
            // Replaces the helper that the NotificationHelper property would otherwise create from
            // Context on first use.
            _notificationHelper = notificationHelper;
        }

        private INotificationHelper NotificationHelper
        {
            get { return _notificationHelper ?? (_notificationHelper = new NotificationHelper(Context)); }
        }

        /// <summary>
        /// Sends every checked row in one call and returns the helper's result; on true, the rows
        /// are also saved.
        /// </summary>
        public bool SendOnlineEmails()
        {
          
            // Cleared first so that a failed send leaves it empty and a save includes only this
            // batch.
            EmailSentItems.Clear();

            var itemsToEmail = CheckedItems.OfType<UIPrintStatementsEmailSummary>().ToList();
            // Falls back to a NotSet definition when no form is selected.
            var templateDefinition = GetTemplate();

            List<NotificationDetail> onlineEmailDetails = itemsToEmail.Select(item => GetOnlineEmailDetail(item, templateDefinition, StmntAttachmentName)).ToList();

            var notificationProperties = GetEmailProperties();

            // The outcome is all or nothing: on false nothing is recorded or saved, and the rows
            // stay checked.
            bool isSendOnlineEmailSuccessful = NotificationHelper.SendNotification(onlineEmailDetails, notificationProperties);

            if (isSendOnlineEmailSuccessful)
            {
                //update emailStatementList for save changes
                EmailSentItems.AddRange(itemsToEmail);
                // EmailSentItems is what SetContainerWithObjectsToProcess adds to the save
                // container during this call.
                SaveChanges(EmailSentItems);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every statement type gets type, to date and finance charges; Customers add two invoice
        /// options; any other type adds the from date. For example, Suppliers produce four keys.
        /// </summary>
        protected Dictionary<string, object> GetEmailProperties()
        {
            var notificationProperties = new Dictionary<string, object>();
            notificationProperties[StatmentTypePropertyName] = PrintStatementsFilter.StatementType.ToString();
            // Dates are sent as strings in the filter's DateQueryFormat, not as date objects.
            notificationProperties[ToDatePropertyName] = PrintStatementsFilter.ToDate.ToString(PrintStatementsFilter.DateQueryFormat);
            notificationProperties[AddFinanceChargesToAmountDuePropertyName] = PrintStatementsFilter.AddFinanceCharges;

            //StatementType = customer
            if (PrintStatementsFilter.StatementType == StatementTypeFilter.Customers)
            {
                notificationProperties[IncludeInvoicesToStmntDatePropertyName] = PrintStatementsFilter.OnlyIncludeInvoicesToStatementDate;
                notificationProperties[ItemizedPaymentDetailsForEachInvoicePropertyName] = PrintStatementsFilter.ShowItemisedPaymentDetails;
            }
            else //StatementType = suppliers
            {
                notificationProperties[FromDatePropertyName] = PrintStatementsFilter.FromDate.ToString(PrintStatementsFilter.DateQueryFormat);
            }

            return notificationProperties;
        }

        private FormTemplateDefinition GetTemplate()
        {
            // Default returned when no form, or no form business object, is selected.
            var templateDefinition = new FormTemplateDefinition(FormTemplateType.NotSet);
            var selectedTemplateDefinition = PrintStatementsFilter.SelectedFormforCheque;

            if (selectedTemplateDefinition != null && selectedTemplateDefinition.BusinessObject != null)
            {
                templateDefinition = selectedTemplateDefinition.BusinessObject;
            }
            return templateDefinition;
        }

        protected NotificationDetail GetOnlineEmailDetail(UIPrintStatementsEmailSummary item, FormTemplateDefinition template, string filename)
        {
            // The payee UID comes first, followed by three nulls, then the resource type, file
            // name, template name, message, subject, grid address, and the template category and
            // subcategory as strings.
            return new NotificationDetail(item.PayeeUID, null, null, null, EmailResourceType.Statements,
                       filename, template.FormTemplateName, item.Message, item.Subject,
                       item.GridEmailAddress, template.TemplateInfo.Category.ToString(), template.TemplateInfo.SubCategory.ToString());
        }

        /// <summary>
        /// This method has only been added for the UI tests
        /// </summary>
        /// <returns></returns>
        public bool SendEmails(NotificationHelper notificationHelper)
        {
            // Sends one message per row, unlike SendOnlineEmails, so each row succeeds or fails on
            // its own.
            try
            {
                EmailSentItems.Clear();

                var itemsToEmail = CheckedItems.OfType<UIPrintStatementsEmailSummary>().ToList();

                // Total count of checked rows, used as the second number in the error message.
                var onlineMsgCount = itemsToEmail.Count();
                var template = PrintStatementsFilter.SelectedFormforCheque.BusinessObject;

                foreach (var item in itemsToEmail)
                {
                    // One copy per statement, keyed by the row Id, using the filter's dates and
                    // options.
                    var formPrintingParams = new FormStatementParams(item.Id)
                    {
                        NoOfCopies = 1,
                        FromDate = PrintStatementsFilter.FromDate,
                        ToDate = PrintStatementsFilter.ToDate,
                        IncludeInvoicesUpToStatementDate = PrintStatementsFilter.OnlyIncludeInvoicesToStatementDate,
                        AddFinanceChargesToAmountDue = PrintStatementsFilter.AddFinanceCharges,
                        ItemizedPaymentDetailsForEachInvoice = PrintStatementsFilter.ShowItemisedPaymentDetails
                    };

                    var messageObjects = new MessageWithFormParameters()
                    {
                        To = item.GridEmailAddress,
                        Subject = item.Subject,
                        Body = item.Message,
                        PdfFileName = StmntAttachmentName,
                        ResourceType = EmailResourceType.Statements,
                        FormTemplateDefinition = template,
                        FormPrintingParams = formPrintingParams
                    };

                    // A successful row is unchecked and recorded; a failed row stays checked,
                    // which is how the errors below are found.
                    if (notificationHelper.SendMessageWithForm(messageObjects))
                    {
                        item.Checked = false;
                        EmailSentItems.Add(item);
                    }
                }

                if (EmailSentItems.Any())
                {
                    // Saves only when at least one message was sent.
                    SaveChanges(EmailSentItems);
                }
                // Example: with five rows checked and two failures, the error message shows 2 and
                // 5 and the method returns false.
                var errors = itemsToEmail.Where(x => x.Checked).ToList();
                if (errors.Any())
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Error,
                        string.Format(Languages.SalesPurchasesEmailView_ErrorSendingEmail, errors.Count(), onlineMsgCount));
                    return false;
                }
                return true;
            }
            catch (HuxleyApplicationException ex)
            {
                // This one exception code shows an exclamation dialog and counts as success; every
                // other code is rethrown.
                if (ex.ExceptionCode == ExceptionCodes.SSEEmailOpen)
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Exclamation,
                        VALNEVIK.Huxley.UI.Resources.Languages.EmailOutlook_DialogOpen,
                        Languages.EmailOutlook_DialogOpen_Title,
                        null);
                    return true;
                }
                throw;
            }
        }

        /// <summary>
        /// The using block disposes the wait animation when the action finishes, including when it
        /// throws.
        /// </summary>
        public void PerformActionWithWaitAnimationSpinner(Action action, bool disableForm = false)
        {
            using (Context.Presenter.CreateWaitAnimation(null, disableForm))
            {
                action.Invoke();
            }
        }
    }
}
