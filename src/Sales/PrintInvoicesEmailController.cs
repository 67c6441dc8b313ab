/*
 * Drives a screen that emails sales invoices, orders and quotes in bulk. Summaries load on a
 * background worker, through the context, using the screen's filter together with a filter held in
 * the session store. When a load finishes, each row gets a default subject and message from
 * company preferences. Before each reset the controller snapshots the rows and their checked ids,
 * and after the reload it puts back the checked state and any user-edited email fields. Sending
 * takes the checked rows, builds notification details with the selected form template, sends them,
 * and saves the sent rows through the container hooks. It also remembers the last-used form per
 * sales type and gates bulk emailing behind secure-invoicing dialogs.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using global::Huxley.ApplicationServices.Container;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Entities.Notification;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Enums.OnlinePayments;
    using VALNEVIK.Huxley.API.Services.Core;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.API.ValueObjects;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.Presentation.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.RF.API;
    using VALNEVIK.Huxley.RF.API.Core;
    using VALNEVIK.Huxley.RF.API.FormTemplates;
    using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
    using VALNEVIK.Huxley.RF.Framework;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Controllers.Banking;
    using VALNEVIK.Huxley.UI.Controllers.Helpers;
    using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
    using VALNEVIK.Huxley.UI.Framework.BusinessRules;
    using VALNEVIK.Huxley.UI.Framework.Utilities;
    using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
    using VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Model.Facades.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
    using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.UI.Utilities;
    using VALNEVIK.Huxley.Utilities;

    /// <summary>
    /// Implements the checked-item and company-default-form contracts, so other code can read the
    /// ticked rows through CheckedItems and swap the last-used-form store through
    /// CompanyDefaultFormClientService.
    /// </summary>
    public class PrintInvoicesEmailController : BaseControllerBusinessObject<IPresentationPrintEmailService, IPrintInvoicesEmailSummary, UIPrintInvoicesEmailSummary>, ICheckedItemController, ICompanyDefaultFormController
    {
        /// <summary>
        /// Can be supplied through SetNotificationHelper. SendEmails creates its own only while
        /// this is still null, and SendEmailsOld ignores it and uses the helper it is given.
        /// </summary>
        private INotificationHelper _notificationHelper;
        /// <summary>
        /// Backing field for the lazily built SecureInvoicingHelper property, which creates the
        /// helper on first use.
        /// </summary>
        private ISecureInvoicingHelper _secureInvoicingHelper;
        /// <summary>
        /// Backing field for the lazily built PaymentIdentificationHelper property.
        /// </summary>
        private IPaymentIdentificationHelper _paymentIdentificationHelper;

        /// <summary>
        /// Readonly, so EmailSentItems always exposes this same list. Each send clears it first and
        /// then adds only the rows that went out, so after a failed send it is empty.
        /// </summary>
        private readonly IList<UIPrintInvoicesEmailSummary> _emailSentItems = new List<UIPrintInvoicesEmailSummary>();
        /// <summary>
        /// Ids of the rows that were checked, captured in OnResetData before a reload.
        /// OnAfterDataListLoaded uses them to re-tick the new rows and then sets this back to null.
        /// </summary>
        private List<int> _oldCheckedItemsId;
        /// <summary>
        /// Created on first access of PrintStatementsFilter. That getter also attaches the change
        /// handler.
        /// </summary>
        private UIPrintInvoicesFilter _printStatementsFilter;
        /// <summary>
        /// Snapshot of the current rows keyed by Id. It is filled before a reload and consumed by
        /// the load-completed handler, which lets user edits to subject, message and addresses
        /// outlive a filter change.
        /// </summary>
        private Dictionary<int, UIPrintInvoicesEmailSummary> _summariesBeforeUpdate;
        /// <summary>
        /// Form subcategory chosen by SetDefaultFormForType. SetPrintParametersFilter then reads it
        /// to look up templates.
        /// </summary>
        private FormSubCategories _subcategory;
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;

        /// <summary>
        /// Data loads off the UI thread. The load-completed handler is attached here so that
        /// defaults and restored edits are applied after every load, the first one included.
        /// </summary>
        public PrintInvoicesEmailController()
        {
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += PrintStatementsEmailController_OnDataListLoadCompleted;
        }

        /// <summary>
        /// Lets a caller inject the helper that SendEmails uses instead of the one it would create
        /// itself.
        /// </summary>
        internal void SetNotificationHelper(INotificationHelper notificationHelper) => _notificationHelper = notificationHelper;

        /// <summary>
        /// Narrows the base context to the print-invoices context, which all the Context calls in
        /// this controller rely on.
        /// </summary>
        public new IPrintInvoicesContext Context => (IPrintInvoicesContext) base.Context;
        /// <summary>
        /// Created on first use and then reused. It is bound to the context that exists at that
        /// moment.
        /// </summary>
        private ISecureInvoicingHelper SecureInvoicingHelper => _secureInvoicingHelper ?? (_secureInvoicingHelper = new SecureInvoicingHelper(Context));
        private IPaymentIdentificationHelper PaymentIdentificationHelper => _paymentIdentificationHelper ?? (_paymentIdentificationHelper = new PaymentIdentificationHelper(Context));

        /// <summary>
        /// The base handler runs first, then rows whose Id was checked before the reset are ticked
        /// again. For example, saved ids {4, 9} and a new list with ids 4 and 7 leave only row 4
        /// checked. The saved ids are then dropped so a later plain load does not re-tick rows.
        /// </summary>
        protected override void OnAfterDataListLoaded(UIModelList<UIPrintInvoicesEmailSummary, IPrintInvoicesEmailSummary> list)
        {
            base.OnAfterDataListLoaded(list);

            if (_oldCheckedItemsId != null)
            {
                foreach (var item in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
                {
                    item.Checked = true;
                }
                _oldCheckedItemsId = null;
            }
        }

        /// <summary>
        /// Combines two filters: one rebuilt from the session store, with its sale type forced
        /// blank, and the screen's own filter. Both are converted to DTOs for the context query. A
        /// null container gives a null list instead of an exception.
        /// </summary>
        protected override IEnumerable<IPrintInvoicesEmailSummary> GetDataObjectList()
        {
            var uiSalesTaxCode = GetPrintFilterCachedObject();
            var boFilter = _printStatementsFilter.ConvertToDTO();
            var container = Context.GetPrintInvoicesBothContainer(uiSalesTaxCode.ConvertToDTO(), boFilter);

            return container?.EmailSummaryForInvoicesList;
        }

        /// <summary>
        /// The first get builds the filter with a non-blank sale type and seeds SaleType from the
        /// context container when there is one. It then overlays values stored in the session under
        /// the email-invoice key and subscribes to changes. Assigning through the setter does not
        /// attach FilterPropertyChanged.
        /// </summary>
        public UIPrintInvoicesFilter PrintStatementsFilter
        {
            get
            {
                if (_printStatementsFilter == null)
                {
                    _printStatementsFilter = new UIPrintInvoicesFilter { IsSaleTypeBlank = false };
                    var container = Context.GetContainerObject();
                    if (container != null)
                    {
                        _printStatementsFilter.SaleType = (SaleType)container.CurrentSalesTypes;
                    }
                    // The session store returns the object to use, and it may be a different
                    // instance. The handler below is therefore attached only after this
                    // assignment, so it listens to the object that is actually kept.
                    _printStatementsFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.EmailInvoiceNamesAndFormats, _printStatementsFilter);
                    _printStatementsFilter.UIPropertyChanged += FilterPropertyChanged;
                }
                return _printStatementsFilter;
            }

            set => _printStatementsFilter = value;
        }

        /// <summary>
        /// Evaluated afresh on each enumeration, so it always reflects the current ticks in
        /// DataList.
        /// </summary>
        public IEnumerable<IUICheckable> CheckedItems => DataList.Cast<IUICheckable>().Where(s => s.Checked);

        /// <summary>
        /// Any filter change except the chosen template reloads the list. The template only affects
        /// the form that gets attached, not which rows appear, so it returns early.
        /// </summary>
        private void FilterPropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UIPrintInvoicesFilter.SelectedTemplateDefinition))
            {
                return;
            }

            ResetData(true);
        }

        /// <summary>
        /// Order matters here. The checked ids and the row snapshot must be taken from the old
        /// DataList before the base reset replaces it. The context cache is cleared first so the
        /// reload queries fresh data.
        /// </summary>
        protected override void OnResetData(bool repopulateOnly)
        {
            // Before the first load there is no list to read ticks from, so no ids are captured.
            if (IsDataListLoaded)
            {
                _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
            }
            Context.ResetCachedObjects();
            UpdateCachedSummaries();
            base.OnResetData(repopulateOnly);
        }

        /// <summary>
        /// Upserts every current row into the snapshot by Id. If two rows share an Id, the later
        /// one wins. Ids already in the snapshot but absent from DataList stay until the
        /// load-completed handler clears the dictionary.
        /// </summary>
        private void UpdateCachedSummaries()
        {
            if (_summariesBeforeUpdate == null)
            {
                _summariesBeforeUpdate = new Dictionary<int, UIPrintInvoicesEmailSummary>();
            }

            foreach (var emailSummary in DataList)
            {
                if (!_summariesBeforeUpdate.ContainsKey(emailSummary.Id))
                {
                    _summariesBeforeUpdate.Add(emailSummary.Id, emailSummary);
                }
                else
                {
                    _summariesBeforeUpdate[emailSummary.Id] = emailSummary;
                }
            }
        }

        /// <summary>
        /// Fills subject and message for one row by document type. Rows of any other type are left
        /// untouched. Invoices and quotes prefer the document's own email body and subject when
        /// those are not blank, and otherwise fall back to the company defaults. Orders always use
        /// the defaults.
        /// </summary>
        private void SetDefaultSubjectAndMessage(UIPrintInvoicesEmailSummary summary)
        {
            if (summary.Type == PrintSource.TaxInvoice)
            {
                summary.Message = !string.IsNullOrWhiteSpace(summary.BusinessObject.EmailBody) ? summary.BusinessObject.EmailBody : CompanyPreferences.DefaultSaleInvoiceEmailBody;

                var subject = !string.IsNullOrWhiteSpace(summary.BusinessObject.EmailSubject)
                    ? summary.BusinessObject.EmailSubject
                    : CompanyPreferences.DefaultSaleInvoiceEmailSubject;

                // The number prefix is added after the subject is chosen, so a document's own
                // subject gets it too. For example, invoice 00012 with subject "Thanks" becomes
                // "Invoice 00012; Thanks".
                summary.Subject = CompanyPreferences.IncludeInvoiceNumberInEmail
                    ? $"Invoice {summary.InvoiceNumber}; {subject}"
                    : subject;
            }

            if (summary.Type == PrintSource.Order)
            {
                // Unlike invoices and quotes, orders ignore any email body or subject stored on
                // the document.
                summary.Message = CompanyPreferences.DefaultSaleOrderEmailBody;

                summary.Subject = CompanyPreferences.IncludeInvoiceOrderNumberInEmail
                    ? $"Order {summary.InvoiceNumber}; {CompanyPreferences.DefaultSaleOrderEmailSubject}"
                    : CompanyPreferences.DefaultSaleOrderEmailSubject;
            }

            if (summary.Type == PrintSource.Quote)
            {
                // Same rule as invoices: the quote's own non-blank body and subject take
                // precedence over the preferences.
                summary.Message = !string.IsNullOrWhiteSpace(summary.BusinessObject.EmailBody) ? summary.BusinessObject.EmailBody : CompanyPreferences.DefaultSaleQuoteEmailBody;

                var subject = !string.IsNullOrWhiteSpace(summary.BusinessObject.EmailSubject)
                    ? summary.BusinessObject.EmailSubject
                    : CompanyPreferences.DefaultSaleQuoteEmailSubject;

                summary.Subject = CompanyPreferences.IncludeInvoiceQuoteNumberInEmail
                    ? $"Quote {summary.InvoiceNumber}; {subject}"
                    : subject;
            }
        }

        /// <summary>
        /// Runs after every load. Each row first gets its defaults, and then, if the snapshot holds
        /// a row with the same Id, that row's user-visible email fields overwrite them. The result
        /// is that edits made before a filter change survive the reload.
        /// </summary>
        private void PrintStatementsEmailController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            foreach (var emailSummary in DataList)
            {
                SetDefaultSubjectAndMessage(emailSummary);
                if (_summariesBeforeUpdate != null && _summariesBeforeUpdate.ContainsKey(emailSummary.Id))
                {
                    var summaryBeforeUpdate = _summariesBeforeUpdate[emailSummary.Id];

                    if (summaryBeforeUpdate != null)
                    {
                        // Checked, subject, message and the selected and grid addresses are copied
                        // even when the old value is empty, so a blank edit is kept as blank.
                        emailSummary.Checked = summaryBeforeUpdate.Checked;
                        emailSummary.Subject = summaryBeforeUpdate.Subject;
                        emailSummary.Message = summaryBeforeUpdate.Message;
                        emailSummary.SelectedEmailAddress = summaryBeforeUpdate.SelectedEmailAddress;
                        emailSummary.GridEmailAddress = summaryBeforeUpdate.GridEmailAddress;
                        // Each of the five card addresses is restored only when the old value is
                        // non-empty. A freshly loaded address is therefore not wiped by an empty
                        // old one.
                        if (!string.IsNullOrEmpty(summaryBeforeUpdate.EmailAddress1))
                        {
                            emailSummary.EmailAddress1 = summaryBeforeUpdate.EmailAddress1;
                        }
                        if (!string.IsNullOrEmpty(summaryBeforeUpdate.EmailAddress2))
                        {
                            emailSummary.EmailAddress2 = summaryBeforeUpdate.EmailAddress2;
                        }
                        if (!string.IsNullOrEmpty(summaryBeforeUpdate.EmailAddress3))
                        {
                            emailSummary.EmailAddress3 = summaryBeforeUpdate.EmailAddress3;
                        }
                        if (!string.IsNullOrEmpty(summaryBeforeUpdate.EmailAddress4))
                        {
                            emailSummary.EmailAddress4 = summaryBeforeUpdate.EmailAddress4;
                        }
                        if (!string.IsNullOrEmpty(summaryBeforeUpdate.EmailAddress5))
                        {
                            emailSummary.EmailAddress5 = summaryBeforeUpdate.EmailAddress5;
                        }
                    }
                }
            }

            // The snapshot is cleared before being rebuilt, so it ends up holding only the rows
            // now listed and drops ids that the new filter excluded.
            _summariesBeforeUpdate = null;
            UpdateCachedSummaries();
        }

        /// <summary>
        /// Lists every SaleType with its localised text. For the two product codes named in the
        /// condition, StockAdjustment is left out. For every other product code all values are
        /// kept. The list is returned typed as object, for binding.
        /// </summary>
        public object GetSaleTypeList()
        {
            var list = new List<KeyValuePair<SaleType, string>>();
            foreach (SaleType item in Enum.GetValues(typeof (SaleType)))
            {
                if ((ProductCode != ProductCode.Accounting10 && ProductCode != ProductCode.Local20) ||
                    (item != SaleType.StockAdjustment))
                {
                    list.Add(new KeyValuePair<SaleType, string>(item, item.GetLocalisedText(ProductProfile)));
                }
            }

            return list;
        }

        public List<KeyValuePair<EmailAddressNames, string>> GetEmailAddressNamesList(UIPrintInvoicesEmailSummary summary)
        {
            if (summary != null)
            {
                IDictionary<int, string> emailAddresses = new Dictionary<int, string>();
                emailAddresses.Add(1, summary.EmailAddress1);
                emailAddresses.Add(2, summary.EmailAddress2);
                emailAddresses.Add(3, summary.EmailAddress3);
                emailAddresses.Add(4, summary.EmailAddress4);
                emailAddresses.Add(5, summary.EmailAddress5);

                var list = new List<KeyValuePair<EmailAddressNames, string>>();
                int idx = 1;
                foreach (EmailAddressNames item in Enum.GetValues(typeof (EmailAddressNames)))
                {
                    // Only positions 1 to 5 have an address. Any enum value beyond the fifth gets
                    // the bare label. An empty or null address still leaves a trailing space after
                    // the label.
                    if (emailAddresses.ContainsKey(idx))
                    {
                        list.Add(new KeyValuePair<EmailAddressNames, string>(item, item.GetLocalisedText(ProductProfile) + " " + emailAddresses[idx]));
                    }
                    else
                    {
                        list.Add(new KeyValuePair<EmailAddressNames, string>(item, item.GetLocalisedText(ProductProfile)));
                    }
                    idx++;
                }

                return list;
            }

            return null;
        }

        /// <summary>
        /// Writes an email address onto the customer card and saves the whole card. The address key
        /// is emailNumber + 1, so emailNumber 0 updates address 1. A missing address slot is
        /// created first. If the service or the card is not found, nothing happens and no error is
        /// raised.
        /// </summary>
        public void UpdateEmailAddressOnCard(string emailAddress, int emailNumber, UIPrintInvoicesEmailSummary summary)
        {
            var cardService = Context.CreateService<ICardService>();

            if (cardService != null)
            {
                var card = cardService.GetItemById(summary.CardId);
                if (card != null)
                {
                    IAddress address;

                    // An address is added only when its key is absent. An existing address is
                    // edited in place, so its other fields keep their values.
                    if (!card.Addresses.ContainsKey(emailNumber + 1))
                    {
                        card.Addresses.Add(emailNumber + 1, cardService.GetNewAddress());
                        address = card.Addresses[emailNumber + 1];
                    }
                    else
                    {
                        address = card.Addresses[emailNumber + 1];
                    }

                    if (address != null)
                    {
                        address.Email = emailAddress;

                        cardService.UpdateItem(card);
                    }
                }
            }
        }

        /// <summary>
        /// Flags every checked row that has no grid email address, as a serious error on the
        /// GridEmailAddress field in the email view. Unchecked rows are never flagged, however
        /// empty they are.
        /// </summary>
        private List<IUIValidationResult> PerformValidation()
        {
            var results = new List<IUIValidationResult>();

            foreach (var item in DataList)
            {
                if (string.IsNullOrEmpty(item.GridEmailAddress) && item.Checked)
                {
                    var validationResult = new UIValidationResult(item, "GridEmailAddress", Severity.Serious, UIValidationCode.ControlRequired, null, UIViewType.Email);
                    results.Add(validationResult);
                }
            }

            return results;
        }

        /// <summary>
        /// After preferences change, the cache is cleared and defaults are reapplied to every row.
        /// This replaces any subject or message the user typed, with no snapshot restore.
        /// </summary>
        public void CompanyPreferencesUpdated()
        {
            Context.ResetCachedObjects();

            foreach (var emailSummary in DataList)
            {
                SetDefaultSubjectAndMessage(emailSummary);
            }
        }

        /// <summary>
        /// Maps the filter's detailed sales type to the form subcategory used for template lookup.
        /// Any type other than the four listed throws, and so does SetPrintParametersFilter, which
        /// calls this first.
        /// </summary>
        public void SetDefaultFormForType()
        {
            switch (PrintStatementsFilter.SalesTypesDetailed)
            {
                case SalesTypesDetailed.ServiceInvoice:
                    _subcategory = FormSubCategories.ServiceInvoice;
                    break;
                case SalesTypesDetailed.TimeBillingInvoice:
                    _subcategory = FormSubCategories.TimeBillingInvoice;
                    break;
                case SalesTypesDetailed.ProductInvoice:
                    _subcategory = FormSubCategories.ProductInvoice;
                    break;
                case SalesTypesDetailed.ProductOrder:
                    _subcategory = FormSubCategories.ProductOrder;
                    break;
                default:
                    throw new Exception("NotAvailable");
            }
        }

        /// <summary>
        /// Chooses the template for the current sales type. If the selected template already has
        /// the last-used name it is kept. Otherwise the template with that name is chosen, or else
        /// the first one. For example, with templates [A, B], last used B and A selected, B is
        /// chosen. With last used C, A is chosen.
        /// </summary>
        public void SetPrintParametersFilter()
        {
            SetDefaultFormForType();

            var templates = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Invoices, _subcategory).ToList();
            var formname = LastUsedInvoiceForm;

            if (templates.Any())
            {
                try
                {
                    // Property-changed notifications are muted while the selection changes, and
                    // the finally block turns them back on even if building the UI model throws.
                    PrintStatementsFilter.SuppressUIPropertyChanged = true;

                    var isLastUsedTemplateSelected = PrintStatementsFilter.SelectedTemplateDefinition != null && PrintStatementsFilter.SelectedTemplateDefinition.FormTemplateName == formname;

                    if (!isLastUsedTemplateSelected)
                    {
                        var defaultTemplate = templates.FirstOrDefault(t => t.FormTemplateName == formname) ?? templates.FirstOrDefault();

                        var uiSelectedTemplate = ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(defaultTemplate);
                        PrintStatementsFilter.SelectedTemplateDefinition = uiSelectedTemplate;
                    }
                }
                finally
                {
                    PrintStatementsFilter.SuppressUIPropertyChanged = false;
                }
            }
            else
            {
                // With no templates for the type the selection is cleared. This runs without
                // suppression, but FilterPropertyChanged ignores this property, so no reload
                // follows.
                PrintStatementsFilter.SelectedTemplateDefinition = null;
            }
        }

        /// <summary>
        /// Filled by SendEmails and SendEmailsOld. SetContainerWithObjectsToProcess reads it to
        /// decide what gets saved.
        /// </summary>
        public IList<UIPrintInvoicesEmailSummary> EmailSentItems => _emailSentItems;

        /// <summary>
        /// Adds the sent rows to the container for saving. It does nothing outside the email
        /// context or for other container types. If the container's summary list is already set, it
        /// returns, so a repeat call does not add the rows twice.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            if (!Context.IsPrintInvoiceEmailContext)
            {
                return;
            }

            base.SetContainerWithObjectsToProcess(container, results);

            if (!(container is IPrintInvoicesContainer printInvoicesContainer))
            {
                return;
            }

            if (printInvoicesContainer.EmailSummaryForInvoicesList != null)
            {
                return;
            }

            // Exit without adding any objects if there are validation errors.
            if (PerformValidation().Count > 0)
            {
                return;
            }

            // The list is created only once validation passes. The action marks the saved
            // documents as emailed and shared.
            printInvoicesContainer.EmailSummaryForInvoicesList = new List<IPrintInvoicesEmailSummary>();
            printInvoicesContainer.PrintingDocumentAction = DocumentAction.EmailAndShare;
            foreach (var item in EmailSentItems)
            {
                // Only rows that can be saved go into the container. Each one's local validation
                // results are appended to the shared results list.
                if (item.CanPerformSave)
                {
                    printInvoicesContainer.EmailSummaryForInvoicesList.Add(item.BusinessObject);
                    var validatable = item.BusinessObject as IUIValidatableLocal;
                    if (validatable != null)
                    {
                        results.AddRange(validatable.ValidationResultsLocal());
                    }
                }
            }
        }

        /// <summary>
        /// After a successful save every row, not only the ones sent, is marked clean.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            foreach (var item in DataList)
            {
                item.ResetIsDirty();
            }
        }

        /// <summary>
        /// False when preferences are not loaded, and true only when the preferences say
        /// transactions cannot be changed.
        /// </summary>
        public bool TransactionsCantBeChanged => CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions;

        /// <summary>
        /// Builds a new filter on each call from the values stored under the print-invoices email
        /// key, which differs from the key PrintStatementsFilter uses. IsSaleTypeBlank is set after
        /// the overlay so stored data cannot override it.
        /// </summary>
        private UIPrintInvoicesFilter GetPrintFilterCachedObject()
        {
            var boundFilterObject = new UIPrintInvoicesFilter();

            boundFilterObject = SessionStore.GetUpdatedIUIObject(StoreKeys.PrintInvoicesEmailNamesAndFormats, boundFilterObject);
            boundFilterObject.IsSaleTypeBlank = true;

            return boundFilterObject;
        }

        /// <summary>
        /// Copies the incoming filter into the current one. It then records the selected template's
        /// name as the last-used form under the now-current sales type. If the resulting selection
        /// differs from the incoming one, the template is re-picked for the new type.
        /// </summary>
        public void UpdateFilter(UIPrintInvoicesFilter filter)
        {
            PrintStatementsFilter.UpdateFilter(filter);
            if (PrintStatementsFilter.SelectedTemplateDefinition != null)
            {
                LastUsedInvoiceForm = PrintStatementsFilter.SelectedTemplateDefinition.FormTemplateName;
            }

            if (PrintStatementsFilter.SelectedTemplateDefinition != filter.SelectedTemplateDefinition)
            {
                // Runs after the last-used name was saved, so when the current template matches
                // that name SetPrintParametersFilter keeps it.
                SetPrintParametersFilter();
            }
        }

        /// <summary>
        /// Keyed by the current filter's detailed sales type. For types outside the four mapped
        /// ones the getter yields null and the setter stores nothing.
        /// </summary>
        private string LastUsedInvoiceForm
        {
            get => GetStoredLastUsedFormsValueByFilter(PrintStatementsFilter.SalesTypesDetailed);
            set => SetStoredLastUsedFormsValueByFilter(PrintStatementsFilter.SalesTypesDetailed, value);
        }

        /// <summary>
        /// Created lazily against the context. The setter allows another implementation to be
        /// swapped in.
        /// </summary>
        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            get => _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context));
            set => _companyDefaultFormClientService = value;
        }

        /// <summary>
        /// Maps the four detailed sales types to their default-form slots. ProductOrder reads the
        /// CustomerOrder slot, and any other type returns null.
        /// </summary>
        public string GetStoredLastUsedFormsValueByFilter(SalesTypesDetailed salesType)
        {
            switch (salesType)
            {
                case SalesTypesDetailed.ProductOrder:
                {
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.CustomerOrder);
                }
                case SalesTypesDetailed.ServiceInvoice:
                {
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.ServiceInvoice);
                }
                case SalesTypesDetailed.ProductInvoice:
                {
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.ProductInvoice);
                }
                case SalesTypesDetailed.TimeBillingInvoice:
                {
                    return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.TimeBillingInvoice);
                }
            }

            return null;
        }

        /// <summary>
        /// Mirror of the getter: the same mapping, writing instead of reading. Unmapped types are
        /// silently ignored.
        /// </summary>
        public void SetStoredLastUsedFormsValueByFilter(SalesTypesDetailed salesType, string value)
        {
            switch (salesType)
            {
                case SalesTypesDetailed.ProductOrder:
                {
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.CustomerOrder, value);
                    break;
                }
                case SalesTypesDetailed.ServiceInvoice:
                {
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.ServiceInvoice, value);
                    break;
                }
                case SalesTypesDetailed.ProductInvoice:
                {
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.ProductInvoice, value);
                    break;
                }
                case SalesTypesDetailed.TimeBillingInvoice:
                {
                    CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.TimeBillingInvoice, value);
                    break;
                }
            }
        }

        /// <summary>
        /// Sends every checked row in one notification call. The template falls back to a common
        /// layout when none is selected, and each row gets a PDF name built from its type and
        /// number. Only when the call reports success are all rows recorded as sent and saved. On
        /// failure nothing is saved and false is returned.
        /// </summary>
        public bool SendEmails()
        {
            EmailSentItems.Clear();

            var items = CheckedItems.OfType<UIPrintInvoicesEmailSummary>().ToList();
            if (!ValidateEmails(items))
            {
                return false;
            }

            var template = GetTemplate();

            // The details are built before the helper exists, so a failure here leaves
            // _notificationHelper as it was.
            var emailNotificationDetails = items.Select(item => GetOnlineEmailDetail(item, template, NotificationHelper.GeneratePdfFilename(item.Type, item.InvoiceNumber))).ToList();

            if (_notificationHelper == null)
            {
                _notificationHelper = new NotificationHelper(Context);
            }

            var emailSent = _notificationHelper.SendNotification(emailNotificationDetails, new Dictionary<string, object>());
            if (emailSent)
            {
                EmailSentItems.AddRange(items);
                SaveChanges(EmailSentItems);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on a thread-pool task. The lambda returns a Task, so StartNew produces a task that
        /// completes when the lambda returns, and the work inside is synchronous. Any exception is
        /// swallowed and the returned task still completes normally. Nothing is sent unless the
        /// helper says payment identification applies and at least one checked row is a tax
        /// invoice.
        /// </summary>
        public Task DetectPaymentInformationAsync()
        {
            return Task.Factory.StartNew(() =>
                                         {
                                             try
                                             {
                                                 if (!PaymentIdentificationHelper.ShouldIdentifyPayment())
                                                 {
                                                     return Task.CompletedTask;
                                                 }

                                                 var items = CheckedItems.OfType<UIPrintInvoicesEmailSummary>().Where(x => x.Type == PrintSource.TaxInvoice).ToList();
                                                 if (items.Count == 0)
                                                 {
                                                     return Task.CompletedTask;
                                                 }

                                                 var emailSummaryAssistData = GetTemplate()?.FormTemplateName;

                                                 PaymentIdentificationContainer container = new PaymentIdentificationContainer
                                                                                            {
                                                                                                Operation = PaymentIdentificationOperation.EmailSubject.ToString(),
                                                                                                Source = OperationSourceType.UserInterface,
                                                                                                Resources = new List<IPaymentIdentificationResource>()
                                                                                            };

                                                 // The assist-data resource carries the template name
                                                 // and links to every distinct checked invoice id.
                                                 // The resources added after it link to one invoice
                                                 // each.
                                                 var relatedRecordIds = items.Select(ci => ci.Id).Distinct().ToList();
                                                 container.Resources.Add(new PaymentIdentificationResource
                                                                          {
                                                                              ResourceId = Guid.NewGuid().ToString(),
                                                                              ResourceType = PaymentResourceType.AssistData,
                                                                              ContentType = ResourceContentType.Text,
                                                                              Content = emailSummaryAssistData,
                                                                              RelatedRecordIds = relatedRecordIds
                                                                          });

                                                 // Each invoice adds an email-text and an
                                                 // email-subject resource. With two invoices the
                                                 // container holds five resources: the shared
                                                 // assist-data one plus four.
                                                 foreach (var item in items)
                                                 {
                                                     container.Resources.Add(new PaymentIdentificationResource
                                                                              {
                                                                                  ResourceId = Guid.NewGuid().ToString(),
                                                                                  ResourceType = PaymentResourceType.EmailText,
                                                                                  ContentType = ResourceContentType.Text,
                                                                                  Content = item.Message,
                                                                                  RelatedRecordIds = new List<int> { item.Id }
                                                                              });
                                                     container.Resources.Add(new PaymentIdentificationResource
                                                                              {
                                                                                  ResourceId = Guid.NewGuid().ToString(),
                                                                                  ResourceType = PaymentResourceType.EmailSubject,
                                                                                  ContentType = ResourceContentType.Text,
                                                                                  Content = item.Subject,
                                                                                  RelatedRecordIds = new List<int> { item.Id }
                                                                              });
                                                 }

                                                 // The identification result is not used here.
                                                 PaymentIdentificationHelper.GetPaymentIdentificationResult(container);
                                             }
                                             catch
                                             {
                                                 // ignore
                                             }

                                             return Task.CompletedTask;
                                         });
        }

        /// <summary>
        /// Sends the rows one at a time with the form attached. Rows that succeed are unticked and
        /// recorded, so rows still checked afterwards are the failures. Successful rows are saved
        /// even when others failed. An exception inside the loop skips the save.
        /// </summary>
        public bool SendEmailsOld(NotificationHelper notificationHelper)
        {
            try
            {
                EmailSentItems.Clear();

                var items = CheckedItems.OfType<UIPrintInvoicesEmailSummary>().ToList();
                var initialItemCount = items.Count();

                // Reads the selected template directly, with no common-layout fallback as in
                // GetTemplate.
                var template = PrintStatementsFilter.SelectedTemplateDefinition.BusinessObject;

                foreach (var item in items)
                {
                    // One copy per row. The invoice type comes from the filter's sale type and the
                    // status from the row's document type, and either converter throws for a value
                    // it does not map.
                    FormInvoiceParams parameters = new FormInvoiceParams(item.Id)
                                                   {
                                                       NoOfCopies = 1,
                                                       InvoiceStatus = ConvertPrintSourceToInvoiceStatus(item.Type),
                                                       InvoiceType = ConvertInvoiceType(PrintStatementsFilter.SaleType),
                                                       Uid = item.Uid
                                                   };

                    EmailResourceType resourceType = ConvertToResourceType(item.Type);
                    string filename = NotificationHelper.GeneratePdfFilename(item.Type, item.InvoiceNumber);

                    // The helper's invoice fields are overwritten before each send, so they always
                    // describe the row being sent.
                    notificationHelper.InvoiceGuid = item.Uid;
                    notificationHelper.InvoiceNumber = item.Id;
                    // Marked payable only when the row's online payment method equals 1 and its
                    // status string matches SalesStatus.Open.
                    notificationHelper.CanPayInvoice = item.OnlinePaymentMethod == 1 && string.Equals(item.InvoiceStatus, SalesStatus.Open.ToString());

                    var messageWithFormParameters = new MessageWithFormParameters
                                                    {
                                                        To = item.GridEmailAddress,
                                                        Subject = item.Subject,
                                                        Body = item.Message,
                                                        PdfFileName = filename,
                                                        ResourceType = resourceType,
                                                        FormTemplateDefinition = template,
                                                        FormPrintingParams = parameters
                                                    };

                    if (notificationHelper.SendMessageWithForm(messageWithFormParameters))
                    {
                        item.Checked = false;
                        EmailSentItems.Add(item);
                    }
                }

                if (EmailSentItems.Any())
                {
                    SaveChanges(EmailSentItems);
                }

                // For example, with three checked rows and one failure, the alert receives 1 and 3
                // and false is returned. The two successful rows have already been saved.
                var errorItems = items.Where(x => x.Checked).ToList();
                if (errorItems.Any())
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Success,
                                         string.Format(Languages.SalesPurchasesEmailView_ErrorSendingEmail, errorItems.Count(), initialItemCount));
                    return false;
                }

                var dataFileGuid = Context.CompanyLicence.DataFileGuid.ToString();
                var showMessageSetting = UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.EmailPrintPreview, dataFileGuid);
                // The success message appears only while the stored setting reads false. The
                // dialog's action stores the setting for this data file.
                if (!showMessageSetting)
                {
                    Action disableMessage = () => UserSettingsStorageHelper.SetShowMessageSetting(MessageOptionType.EmailPrintPreview, dataFileGuid);

                    string messageBody = items.Count > 1
                                             ? Languages.SendEmail_SuccessMessage_MultipleEmail
                                             : Languages.SendEmail_SuccessMessage_SingleEmail;
                    string messageHeader = items.Count > 1
                                               ? Languages.SendEmail_SuccessTitle_MultipleEmail
                                               : Languages.SendEmail_SuccessTitle_SingleEmail;
                    MessageBoxAlert.Show(MessageBoxAlertType.Success, messageBody, messageHeader, disableMessage);
                }

                return true;
            }
            catch (HuxleyApplicationException ex)
            {
                if (ex.ExceptionCode == ExceptionCodes.MailFeatureNotEnabled)
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Warning, Languages.EmailOutlook_DialogOpen, Languages.EmailOutlook_DialogOpen_Title, null);
                    return true;
                }

                throw;
            }
        }

        /// <summary>
        /// The spinner is disposed when the action ends, including when it throws. disableForm is
        /// passed through to the presenter.
        /// </summary>
        public void PerformActionWithWaitAnimationSpinner(Action action, bool disableForm = false)
        {
            using (Context.Presenter.CreateWaitAnimation(null, disableForm, true))
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Returns the selected template's definition, or a new common-layout definition when
        /// nothing is selected or the selection has no business object.
        /// </summary>
        private FormTemplateDefinition GetTemplate()
        {
            FormTemplateDefinition assistFeatureResponse = new FormTemplateDefinition(FormTemplateType.CommonLayout);
            UIFormTemplateDefinition selectedTemplateDefinition = PrintStatementsFilter.SelectedTemplateDefinition;

            if (selectedTemplateDefinition != null && selectedTemplateDefinition.BusinessObject != null)
            {
                assistFeatureResponse = selectedTemplateDefinition.BusinessObject;
            }

            return assistFeatureResponse;
        }

        /// <summary>
        /// The second argument is always null. The layout comes from the filter's sale type, not
        /// from the row, so every row in one send shares it.
        /// </summary>
        protected NotificationDetail GetOnlineEmailDetail(UIPrintInvoicesEmailSummary item, FormTemplateDefinition template, string filename)
        {
            return new NotificationDetail(item.Uid,
                                          null,
                                          item.InvoiceNumber,
                                          ConvertToLayoutType(PrintStatementsFilter.SaleType),
                                          ConvertToResourceType(item.Type),
                                          filename,
                                          template.FormTemplateName,
                                          item.Message,
                                          item.Subject,
                                          item.GridEmailAddress,
                                          template.TemplateInfo.Category.ToString(),
                                          template.TemplateInfo.SubCategory.ToString());
        }

        /// <summary>
        /// A sale type without a mapping yields the cast value -1 instead of throwing.
        /// </summary>
        private LayoutType ConvertToLayoutType(SaleType saleType)
        {
            switch (saleType)
            {
                case SaleType.ProductSales:
                {
                    return LayoutType.ProductSales;
                }
                case SaleType.ServiceSales:
                {
                    return LayoutType.ServiceSales;
                }
                case SaleType.TimeBilling:
                {
                    return LayoutType.TimeBilling;
                }
                case SaleType.StockAdjustment:
                {
                    return LayoutType.StockAdjustment;
                }
                default:
                {
                    return (LayoutType) (-1);
                }
            }
        }

        /// <summary>
        /// Maps the document type to the email resource type. Unmapped types become Undefined
        /// rather than throwing.
        /// </summary>
        private EmailResourceType ConvertToResourceType(PrintSource type)
        {
            switch (type)
            {
                case PrintSource.TaxInvoice:
                {
                    return EmailResourceType.SalesInvoice;
                }
                case PrintSource.Order:
                {
                    return EmailResourceType.CustomerOrder;
                }
                case PrintSource.Quote:
                {
                    return EmailResourceType.CustomerQuote;
                }
                default:
                {
                    return EmailResourceType.Undefined;
                }
            }
        }

        /// <summary>
        /// StockAdjustment maps to the product-order form type. Any other unmapped value throws.
        /// </summary>
        private FormInvoiceType ConvertInvoiceType(SaleType invoiceType)
        {
            switch (invoiceType)
            {
                case SaleType.ServiceSales:
                {
                    return FormInvoiceType.ServiceInvoice;
                }
                case SaleType.TimeBilling:
                {
                    return FormInvoiceType.TimeBillingInvoice;
                }
                case SaleType.ProductSales:
                {
                    return FormInvoiceType.ProductInvoice;
                }
                case SaleType.StockAdjustment:
                {
                    return FormInvoiceType.ProductOrder;
                }
                default:
                    throw new Exception("Not Available");
            }
        }

        /// <summary>
        /// Orders print as last saved, invoices as recorded and quotes as quotes. Other sources
        /// throw.
        /// </summary>
        private FormInvoiceStatus ConvertPrintSourceToInvoiceStatus(PrintSource printSource)
        {
            switch (printSource)
            {
                case PrintSource.Order:
                {
                    return FormInvoiceStatus.LastSaved;
                }
                case PrintSource.TaxInvoice:
                {
                    return FormInvoiceStatus.Recorded;
                }
                case PrintSource.Quote:
                {
                    return FormInvoiceStatus.Quote;
                }
                default:
                    throw new Exception("Not Available");
            }
        }

        private bool ValidateEmails(List<UIPrintInvoicesEmailSummary> items)
        {
            return true;
        }

        private bool IsSecureInvoicingEnabled => Context.IsSecureInvoicingNotificationEnabled();

        /// <summary>
        /// When the helper has no grace-period end date the remaining days count as 0. After the
        /// context builds the dialog, every link whose text is the My Account link text gets a URL
        /// tagged for the bulk-email modal.
        /// </summary>
        private (string ErrMsg, List<BodyItem> BodyItems, List<ModalDialogButton> DialogButton) BuildSecureInvoicingDialogContent()
        {
            int remainDays;
            var remainDaysWithGracePeriodEndDate = SecureInvoicingHelper.RemainDaysToGracePeriodEndDate();
            remainDays = remainDaysWithGracePeriodEndDate ?? 0;
            var redirectToSecureInvoicing = SecureInvoicingHelper.RedirectToSecureInvoicingHelpPage();
            var (errMsg, bodyItems, dialogButton) = Context.BuildSecureInvoicingDialogContent(redirectToSecureInvoicing, remainDays);
            bodyItems.SelectMany(bodyItem => bodyItem.Links.Where(link => link.LinkText == Languages.SecureInvoicingMessageBox_MyAccountLinkText))
                     .ForEach(item => item.LinkUrl = SecureInvoicingHelper.GetMyAccountUrl("emailBulkInvoicesSecureInvoicingModal"));
            return (errMsg, bodyItems, dialogButton);
        }

        /// <summary>
        /// Uses the same bulk-email modal tag as the other secure-invoicing calls in this
        /// controller.
        /// </summary>
        public void RedirectToUpgradeToSecureInvoicing()
        {
            SecureInvoicingHelper.RedirectToUpgradeToSecureInvoicing("emailBulkInvoicesSecureInvoicingModal");
        }

        /// <summary>
        /// Tracks the attempt only when email sharing is not permitted by the invoice controls.
        /// </summary>
        private void TrackingBulkEmailModalWithSecureInvoicing()
        {
            if (!Context.InvoiceControls.ShareEmail)
            {
                SecureInvoicingHelper.TrackingSecuringInvoiceViaPopeye(null, Context.InvoiceControls.GracePeriodEndDate, "AttemptToEmailBulkInvoices");
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first match decides the dialog. The submitted-OIP
        /// check runs before the feature check, so it can appear even when secure invoicing is off.
        /// With the feature off, Ignore is returned, which is the same value the submitted-OIP
        /// dialog's send button gives. Tracking happens before any restrictive dialog.
        /// </summary>
        public DialogResult HandleSecureInvoicingNotification()
        {
            if (Context.InvoiceControls.ShareEmail && SecureInvoicingHelper.ShouldShowNoExpiredMessageBoxForOipSubmitted())
            {
                return ShowNoExpiredSecureInvoicingMessageBoxOnSendToEmailForOipSubmitted();
            }

            if (!IsSecureInvoicingEnabled)
            {
                return DialogResult.Ignore;
            }

            TrackingBulkEmailModalWithSecureInvoicing();

            if (SecureInvoicingHelper.ShouldShowRestrictEmailBulkInvoicesMessageBoxForFrontBook())
            {
                return SecureInvoicingHelper.ShowSecureInvoicingRestrictEmailBulkInvoicesMessageBoxForFrontBook();
            }

            if (SecureInvoicingHelper.ShouldShowSubmissionExpiredMessageBox())
            {
                return SecureInvoicingHelper.ShowSecureInvoicingSubmissionExpiredMessageBox(Languages.SecureInvoicingMessageBox_Submission_Expired_UnableToEmailInvoices_Title,
                                                                                            "emailBulkInvoicesSecureInvoicingModal");
            }

            if (SecureInvoicingHelper.ShouldShowNoNeedToUpgradeMessageBox())
            {
                return ShowUnableToEmailInvoicesMessageBox();
            }

            // Reached only when none of the specific cases applied. It shows the generic warning
            // built with the remaining grace days.
            var (errMsg, bodyItems, dialogButton) = BuildSecureInvoicingDialogContent();
            return XMessageBox.ShowDialog(errMsg, bodyItems, dialogButton, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Shows the helper's generic unable-to-act box with the email-specific title and message.
        /// </summary>
        private DialogResult ShowUnableToEmailInvoicesMessageBox()
        {
            return SecureInvoicingHelper.ShowUnableToDoSomeActionMessageBox(Languages.EmailInvoices_SecureInvoicingMessageBox_UnableToEmailTheseInvoicesTitle,
                                                                            Languages.SecureInvoicingMessageBox_UnableToEmailTheseInvoices_Message,
                                                                            "emailBulkInvoicesSecureInvoicingModal");
        }

        private DialogResult ShowNoExpiredSecureInvoicingMessageBoxOnSendToEmailForOipSubmitted()
        {
            // Reads the field directly. It is already set because the only caller evaluated the
            // SecureInvoicingHelper property just before calling this.
            var bodyItems = _secureInvoicingHelper.GetSecureInvoicingMessageBoxBodyItemsForOipSubmitted("emailBulkInvoicesSecureInvoicingModal");

            // Send email returns Ignore and Cancel returns Cancel, so the caller sees the same
            // outcomes as from the other secure-invoicing paths.
            var dialogButton = new List<ModalDialogButton>
                               {
                                   new ModalDialogButton {Text = Languages.SecureInvoicingMessageBox_SendEmailButtonText, DialogResult = DialogResult.Ignore},
                                   new ModalDialogButton {Text = Languages.SecureInvoicingMessageBox_CancelButtonText, DialogResult = DialogResult.Cancel}
                               };

            return XMessageBox.ShowDialog(Languages.SecureInvoicingMessageBox_NoExpired_Title_For_OIP_Submitted, bodyItems, dialogButton, MessageBoxImage.Warning);
        }
    }
}
