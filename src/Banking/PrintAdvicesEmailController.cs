/*
 * Lists payment advice summaries that are to be emailed, filtered by payment type (cheque,
 * bill-pay or all), and sends them as emails with a printed form attached. GetDataObjectList loads
 * the rows on a background worker. Before each reset the checked IDs and the current summaries are
 * kept; after the load, checked state, subject, message and addresses are restored, and other rows
 * get the company default subject and body. SendEmails sends through either one batch notification
 * or one message per row, and the rows that were sent are saved and passed to
 * SetContainerWithObjectsToProcess. The form template is chosen by payment type, and the last form
 * used is remembered per type through the company default form service.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
	using VALNEVIK.Huxley.API;
	using VALNEVIK.Huxley.API.Core;
	using VALNEVIK.Huxley.API.Core.Validation;
	using VALNEVIK.Huxley.API.Entities;
	using VALNEVIK.Huxley.API.Entities.Notification;
	using VALNEVIK.Huxley.API.Enums;
	using VALNEVIK.Huxley.API.Services.Core;
	using VALNEVIK.Huxley.API.Services.Entities;
	using VALNEVIK.Huxley.API.ValueObjects;
	using VALNEVIK.Huxley.ApplicationServices.Container.API;
	using VALNEVIK.Huxley.RF.API.FormTemplates;
	using VALNEVIK.Huxley.RF.API.Core.ViewModels;
	using VALNEVIK.Huxley.Presentation.API;
	using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
	using VALNEVIK.Huxley.RF.Framework;
	using VALNEVIK.Huxley.UI.API.Base;
	using VALNEVIK.Huxley.UI.API.Enums;
	using VALNEVIK.Huxley.UI.Controllers.Base;
	using VALNEVIK.Huxley.UI.Controllers.Helpers;
	using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
	using VALNEVIK.Huxley.UI.Framework.BusinessRules;
	using VALNEVIK.Huxley.UI.Model.Components;
	using VALNEVIK.Huxley.UI.Model.Context;
	using VALNEVIK.Huxley.UI.Model.Facades.Banking;
	using VALNEVIK.Huxley.UI.Model.Facades.Base;
	using VALNEVIK.Huxley.UI.Model.Facades.Reporting;
	using VALNEVIK.Huxley.UI.Resources;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using VALNEVIK.Huxley.UI.Utilities;
	using VALNEVIK.Huxley.Utilities.General;
    using VALNEVIK.Huxley.Utilities;
	using System.Windows.Forms;

    /// <summary>
    /// Acts as the checked-item and company-default-form controller for the email advices screen,
    /// on top of the shared print advices base.
    /// </summary>
    public class PrintAdvicesEmailController : PrintAdvicesControllerBase<IPresentationPrintEmailService, IPrintAdvicesEmailSummary, UIPrintAdvicesEmailSummary>, ICheckedItemController, ICompanyDefaultFormController
    {
        /// <summary>
        /// Baseline hash of the default remittance email subject and body. It is taken at
        /// initialisation and again in CompanyPreferencesUpdated, and EmailPreferencesChanged
        /// compares against it.
        /// </summary>
        private int _emailPreferencesHashCode;
        /// <summary>
        /// Created on first use by the CompanyDefaultFormClientService property unless a value is
        /// assigned first.
        /// </summary>
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;
        /// <summary>
        /// Given by the injecting constructor or created from Context on the first SendEmails call.
        /// </summary>
        private INotificationHelper _notificationHelper;

        /// <summary>
        /// Backing field for PrintAdvicesFilter, which creates it lazily and attaches the reload
        /// handler.
        /// </summary>
        private UIPrintAdvicesEmailFilter _printAdvicesFilter;

        // Transient property needed to prevent the selection from being removed when the list is repopulated.
        // When the filter gets reset and the list is repopulated, we need a temporary place to store the selection until repopulation is complete. 
        // We save the Ids of all the checked items into a transient property, then after repopulation is complete, reselect everything using that saved information.
        private List<int> _oldCheckedItemsId;
        /// <summary>
        /// Filled on first read of PropertyNameStringList and reused after that.
        /// </summary>
        private List<string> _printPropertyList;

        //When ResetData is called, we will cache the email field values in a dictionary (Cached dictionary). After the new Data List is loaded, a snapshot of the resetted data list is made (that's the Snapshot dictionary _summariesBeforeUpdate) and the email fields are populated,
        //in PrintAdvicesEmailController_OnDataListLoadCompleted, using the Cached dictionary.
        private Dictionary<int, UIPrintAdvicesEmailSummary> _summariesBeforeUpdate;
        /// <summary>
        /// Written only by SetDefaultFormForType and read by SetFormTemplate to pick templates, so
        /// SetDefaultFormForType must run first or the enum's default value is used.
        /// </summary>
        private FormSubCategories _subCat;

         /// <summary>
         /// Reads the shared non-email print advices filter from the session store on every call
         /// without caching it. GetDataObjectList sends it as the second filter.
         /// </summary>
         private UIPrintAdvicesFilter GetPrintAdvicesFilterObject()
        {
            var printAdvicesFilter = new UIPrintAdvicesFilter();
            printAdvicesFilter = SessionStore.GetUpdatedIUIObject<UIPrintAdvicesFilter>(
                                StoreKeys.UIPrintAdvicesFilter, printAdvicesFilter);
            return printAdvicesFilter; 
        }

        /// <summary>
        /// The same list instance is always returned by EmailSentItems; every send clears it and
        /// refills it with the rows that were sent.
        /// </summary>
        private readonly IList<UIPrintAdvicesEmailSummary> _emailSentItems = new List<UIPrintAdvicesEmailSummary>();


        public PrintAdvicesEmailController()
        {
            // Rows load on a background worker, so any follow-up work hangs off the load-completed
            // event rather than running after the call.
            LoadDataOnBackgroundWorker = true;
            // Subscribed once here, so cached values are restored after every load.
            OnDataListLoadCompleted += PrintAdvicesEmailController_OnDataListLoadCompleted;
        }

        /// <summary>
        /// Chains to the default constructor so background loading and the load-completed handler
        /// are still set up.
        /// </summary>
        public PrintAdvicesEmailController(INotificationHelper notificationHelper) : this()
        {
            _notificationHelper = notificationHelper;
        }

        #region Properties

        public IPrintAdvicesEmailContext Context
        {
            // Casts the base context on every read and throws InvalidCastException if it is of
            // another type.
            get { return (IPrintAdvicesEmailContext)base.Context; }
        }

        #endregion

        /// <summary>
        ///     On the command of the company preferences controller, we need to check that email preferences have
        ///     changed and update the card print summaries, but only if they have. We do this to avoid making
        ///     unnecessary DB calls.
        ///     We use a hash code of the preferences because it was much simpler than putting properties on the controller
        ///     to cache the original values. This works as long as any change to one of these properties changes
        ///     the hash code, which in this case it will.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            _emailPreferencesHashCode = GetEmailPreferencesHashCode(CompanyPreferences);
        }

        private int GetEmailPreferencesHashCode(IUICompanyPreferences companyPreferences)
        {
            // Only subject and body feed the hash, so changes to other company preferences do not
            // count as email preference changes.
            var generator = new HashGenerator();
            generator.Include(companyPreferences.DefaultRemitEmailSubject).Include(companyPreferences.DefaultRemitEmailBody);
            return generator.GetHashCode();
        }

        public bool EmailPreferencesChanged()
        {
            // Compares the baseline against the context's current preferences. It returns false
            // until the subject or body changes.
            return _emailPreferencesHashCode != GetEmailPreferencesHashCode(Context.CompanyPreferences);
        }

        public UIPrintAdvicesEmailFilter PrintAdvicesFilter
        {
            get
            {
                if (_printAdvicesFilter == null)
                {
                    _printAdvicesFilter = new UIPrintAdvicesEmailFilter();
                    // The filter is restored from the session store, so choices made earlier in
                    // the session come back when the screen reopens; the handler goes on the
                    // filter the store hands back.
                    _printAdvicesFilter = SessionStore.GetUpdatedIUIObject<UIPrintAdvicesEmailFilter>(
                                StoreKeys.UIPrintAdvicesEmailFilter, _printAdvicesFilter);
                    // The handler is attached before PaymentType is set below, so any change event
                    // that assignment raises already reaches Filter_PropertyChanged.
                    _printAdvicesFilter.UIPropertyChanged += Filter_PropertyChanged;
                    // Bpay is passed as the fallback payment type to GetPaymentType.
                    _printAdvicesFilter.PaymentType = GetPaymentType(EntInfo, PaymentTypeFilter.Bpay);
                }

                return _printAdvicesFilter;
            }
            // A filter assigned here gets no Filter_PropertyChanged handler, so its changes do not
            // reload the list.
            set { _printAdvicesFilter = value; }
        }

        public bool IsCurrentSelectionPayBill
        {
            // The bill-pay selection decides which grid address is shown
            // (SetPayBillSummaryGridEmail) and whether UpdateEmailAddressOnCard writes to the
            // supplier's payment details or to a card address.
            get { return PrintAdvicesFilter.PaymentType == PaymentTypeFilter.Bpay; }
        }

        public IEnumerable<IUICheckable> CheckedItems
        {
            // Lazy query that is re-evaluated on each enumeration. The send methods copy it with
            // ToList because SendEmailsOneByOne unchecks rows while it loops.
            get { return DataList.Cast<IUICheckable>().Where(s => s.Checked); }
        }

        private void Filter_PropertyChanged(object sender, UIPropertyChangedEventArgs e)
        {
            // Any filter property change triggers a repopulate-only reset. Through OnResetData
            // this keeps the checked IDs and the cached summaries.
            ResetData(true);
        }

        protected override void OnAfterDataListLoaded(UIModelList<UIPrintAdvicesEmailSummary, IPrintAdvicesEmailSummary> list)
        {
            base.OnAfterDataListLoaded(list);
            // Re-checks rows whose Id was checked before the reset. Example: IDs {4, 7} were saved
            // and the new list holds 4, 7 and 9, so 4 and 7 are checked and 9 is not; a saved Id
            // missing from the new list is dropped.
            if (_oldCheckedItemsId != null)
            {
                foreach (var summary in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
                {
                    summary.Checked = true;
                }
                // Cleared so a later load with no reset before it does not re-check stale IDs.
                _oldCheckedItemsId = null;
            }
        }

        protected override IEnumerable<IPrintAdvicesEmailSummary> GetDataObjectList()
        {
            // Both filters go to the context. A null container yields a null row list.
            var container = Context.GetPrintAdvicesBothContainer(PrintAdvicesFilter.ConvertToDTO(), GetPrintAdvicesFilterObject().ConvertToDTO());
            if (container == null)
                return null;

            return container.PrintAdvicesEmail;
        }

        public List<string> PropertyNameStringList
        {
            get
            {
                if (_printPropertyList == null)
                {
                    // One entry per subcategory that SetDefaultFormForType can choose, in the
                    // order cheque, remittance, bill and payment advice.
                    _printPropertyList = new List<string>
                    {
                        FormSubCategories.PaymentCheque.ToString(),
                        FormSubCategories.RemittanceAdvice.ToString(),
                        FormSubCategories.BillAndPaymentAdvice.ToString()
                    };
                }
                return _printPropertyList;
            }
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // Only a loaded list is read, so the first reset saves no IDs.
            if (IsDataListLoaded)
            {
                _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
            }
            // The snapshot is taken before the base reset so it holds the values as the user left
            // them.
            UpdateCachedSummaries();
            base.OnResetData(repopulateOnly);
        }

        private void UpdateCachedSummaries()
        {
            if (_summariesBeforeUpdate == null)
            {
                _summariesBeforeUpdate = new Dictionary<int, UIPrintAdvicesEmailSummary>();
            }

            // The dictionary is reused and cleared, so only the current list's rows remain.
            _summariesBeforeUpdate.Clear();
            foreach (var summary in DataList)
            {
                // If two rows share an Id, the later one wins. Example: two rows with Id 5 leave
                // the second row stored.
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

        private void PrintAdvicesEmailController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            // The order matters: restore from the old snapshot first, then drop it, then snapshot
            // the fresh list so the next reset starts from current values.
            ResetSummariesWithCachedData();
            // Setting the field to null makes UpdateCachedSummaries allocate a new dictionary
            // instead of clearing the one just read.
            _summariesBeforeUpdate = null;
            UpdateCachedSummaries();
        }

        /// <summary>
        /// We store a set of cached objects to retain the original values of those that existed before the refresh; we reset the the objects
        /// after repopulation has completed.
        /// </summary>
        public void ResetSummariesWithCachedData()
        {
            foreach (var summary in DataList)
            {
                // Defaults come first so rows that are not in the snapshot keep the company
                // subject and body; cached rows overwrite them below.
                summary.Message = CompanyPreferences.DefaultRemitEmailBody;
                summary.Subject = CompanyPreferences.DefaultRemitEmailSubject;
                if (_summariesBeforeUpdate != null && _summariesBeforeUpdate.ContainsKey(summary.Id))
                {
                    var oldSummary = _summariesBeforeUpdate[summary.Id];
                    if (oldSummary != null)
                    {
                        summary.Checked = oldSummary.Checked;
                        summary.Subject = oldSummary.Subject;
                        summary.Message = oldSummary.Message;
                        summary.SelectedEmailAddress = oldSummary.SelectedEmailAddress;

                        // If the user had left the grid address equal to the card's current
                        // selected address, the new row's current address is used; otherwise the
                        // user's own entry is kept. Example: old current "a@x" and old grid "a@x"
                        // with new current "b@x" gives "b@x"; an old grid of "c@x" stays "c@x".
                        summary.GridEmailAddress = oldSummary.CurrentSelectedEmailAddress == oldSummary.GridEmailAddress ?
                            summary.CurrentSelectedEmailAddress : 
                            oldSummary.GridEmailAddress;
                    }
                }
                // Runs last, so for bill-pay the remittance default or profile address replaces
                // whatever was restored above.
                SetPayBillSummaryGridEmail(summary);
            }
        }

        protected void SetPayBillSummaryGridEmail(UIPrintAdvicesEmailSummary summary)
        {
            if (IsCurrentSelectionPayBill)
            {
                // The remittance default email takes precedence. Otherwise the first non-empty
                // profile address from 1 to 5 is used, and if all are empty the grid address
                // becomes null, which fails save validation.
                if (string.IsNullOrEmpty(summary.RemittanceStatusDefaultEmail))
                {
                    var profileEmail = GetProfileEmailAddresses(summary);
                    summary.GridEmailAddress = profileEmail.FirstOrDefault(e => !string.IsNullOrEmpty(e));
                }
                else
                {
                    summary.GridEmailAddress = summary.RemittanceStatusDefaultEmail;
                }
            }
        }
        private IEnumerable<string> GetProfileEmailAddresses(UIPrintAdvicesEmailSummary summary)
        {
            // The fixed order 1 to 5 matters: GetEmailAddressNamesList uses each address's
            // position as its key.
            return new List<string>
            {
                summary.EmailAddress1,
                summary.EmailAddress2,
                summary.EmailAddress3,
                summary.EmailAddress4,
                summary.EmailAddress5
            };
        }

        /// <summary>
        /// Returns one pair per PaymentTypeFilter value with its localised text, typed as object
        /// for the caller to bind.
        /// </summary>
        public object GetCardSearchTypesList()
        {
            var cardSearchTypes = new List<KeyValuePair<PaymentTypeFilter, string>>();
            foreach (var item in Enum.GetValues(typeof(PaymentTypeFilter)))
            {
                cardSearchTypes.Add(new KeyValuePair<PaymentTypeFilter, string>((PaymentTypeFilter)item, ((Enum)item).GetLocalisedText(ProductProfile)));
            }
            return cardSearchTypes;
        }

        public List<KeyValuePair<EmailAddressNames, string>> GetEmailAddressNamesList(UIPrintAdvicesEmailSummary summary)
        {
            if (summary != null)
            {
                // Keys 1 to 5 are always added, even for empty addresses, so each of the first
                // five enum values gets its label, a space and that address, which may be blank.
                IDictionary<int, string> existingProfileEmails = new Dictionary<int, string>();
                var cardProfileEmails = GetProfileEmailAddresses(summary);
                int i = 1;
                foreach (var email in cardProfileEmails)
                {
                    existingProfileEmails.Add(i++, email);
                }

                var emailAddressNames = new List<KeyValuePair<EmailAddressNames, string>>();
                i = 1;
                // Enum.GetValues returns values sorted by underlying value, so the i-th value
                // pairs with the i-th profile address. Values past the fifth get the label alone.
                foreach (var item in Enum.GetValues(typeof(EmailAddressNames)))
                {
                    if (existingProfileEmails.ContainsKey(i))
                    {
                        emailAddressNames.Add(new KeyValuePair<EmailAddressNames, string>((EmailAddressNames)item, ((Enum)item).GetLocalisedText(ProductProfile) + " " + existingProfileEmails[i]));
                    }
                    else
                    {
                        emailAddressNames.Add(new KeyValuePair<EmailAddressNames, string>((EmailAddressNames)item, ((Enum)item).GetLocalisedText(ProductProfile)));
                    }
                    i++;
                }

                return emailAddressNames;
            }

            return null;
        }

        public void UpdateEmailAddressOnCard(string emailAddress, int emailNumber, UIPrintAdvicesEmailSummary summary)
        {
            // No service means nothing is updated and nothing is reported.
            var service = ((IServiceCreator)Context).CreateService<ICardService>(false);
            if (service != null)
            {
                var card = service.GetItemById(summary.CardId);
                if (card != null)
                {
				    // For bill-pay the address goes to the supplier's payment details. A card that
				    // is not a supplier, or a supplier with no payment details, is left unchanged
				    // with no message.
				    if (IsCurrentSelectionPayBill)
				    {
						var supplier = card as ISupplier;
						if (supplier == null || supplier.PaymentDetails == null)
							return;

						supplier.PaymentDetails.Email = emailAddress;
						service.UpdateItem(supplier);
						// Updated after UpdateItem so the grid logic in SetPayBillSummaryGridEmail
						// picks up the new remittance address.
						summary.RemittanceStatusDefaultEmail = emailAddress;
				    }
				    else
				    {
						IAddress address;
						
						// The address key is emailNumber + 1. Example: emailNumber 0 writes
						// address slot 1, and a missing slot is created from the service before it
						// is written.
						if (!card.Addresses.ContainsKey(emailNumber + 1))
						{
							card.Addresses.Add(emailNumber + 1, service.GetNewAddress());
							address = card.Addresses[emailNumber + 1];
						}
						else
						{
							address = card.Addresses[emailNumber + 1];
						}
						if (address != null)
						{
							address.Email = emailAddress;
							service.UpdateItem(card);
                            // ResetSummariesWithCachedData compares the current selected address
                            // with the grid address, so it is updated only after the card is
                            // saved.
                            summary.CurrentSelectedEmailAddress = emailAddress;
						}
				    }
                }
            }
        }

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
        {
            var results = new List<IUIValidationResult>(base.SaveChangesPreValidateObjectsToSave(uiObjects));
            // Each object is cast to UIPrintAdvicesEmailSummary, so an object of another type
            // throws InvalidCastException.
            foreach (UIPrintAdvicesEmailSummary uiSummary in uiObjects)
            {
                // A blank grid address adds a required-field error on GridEmailAddress, on top of
                // the base results.
                if (string.IsNullOrEmpty(uiSummary.GridEmailAddress))
                {
                    IUIValidationResult result = new UIValidationResult(uiSummary, "GridEmailAddress", Severity.Error, UIValidationCode.RequiredField,null, UIViewType.PrintAdvicesEmail);
                    results.Add(result);
                }
            }
            return results;
        }

        /// <summary>
        /// This is called when the company preferences has been updated and the user selects to apply changes. 
        /// </summary>
        public void CompanyPreferencesUpdated()
        {
            Context.ResetCachedObjects();
            // Overwrites subject and message on every row, including ones the user edited.
            foreach (var summary in DataList)
            {
                summary.Subject = CompanyPreferences.DefaultRemitEmailSubject;
                summary.Message = CompanyPreferences.DefaultRemitEmailBody;
            }
            // Resetting the baseline makes EmailPreferencesChanged return false until the next
            // change.
            _emailPreferencesHashCode = GetEmailPreferencesHashCode(CompanyPreferences);
        }

        public void SetDefaultFormForType()
        {
            switch (PrintAdvicesFilter.PaymentType)
            {
                case PaymentTypeFilter.Cheque:
                    _subCat = FormSubCategories.PaymentCheque;
                    break;
                case PaymentTypeFilter.Bpay:
                    _subCat = FormSubCategories.RemittanceAdvice;
                    break;
                case PaymentTypeFilter.All:
                    _subCat = FormSubCategories.BillAndPaymentAdvice;
                    break;
                default:
                    // Payment types outside the three mapped cases throw rather than leave the
                    // previous subcategory in place.
                    throw new Exception("NotAvailable");
            }
        }

        public void SetFormTemplate()
        {
            try
            {
                // Suppressed so that assigning FormTemplateDefinition does not fire
                // Filter_PropertyChanged and reload the list. The finally block turns events back
                // on after the early returns and after exceptions.
                PrintAdvicesFilter.SuppressUIPropertyChanged = true;

                var defaultFormToPick = LastUsedForm;
                // If the current template already is the last-used one, nothing changes.
                if (PrintAdvicesFilter.FormTemplateDefinition != null && PrintAdvicesFilter.FormTemplateDefinition.FormTemplateName == defaultFormToPick)
                {
                    return;
                }
                var templates = RFFactory.GetFormsFactory().GetFormTemplateDefinitions(FormCategories.Printing, _subCat).ToList();
                if (!templates.Any())
                {   
                    return;
                }

                // Falls back to the first template when no template matches the stored last-used
                // name, for example when no name is stored yet.
                var defaultFormTemplate = templates.FirstOrDefault(t => t.FormTemplateName == LastUsedForm) ?? templates.FirstOrDefault();

                PrintAdvicesFilter.FormTemplateDefinition = this.ConstructUIModel<FormTemplateDefinition, UIFormTemplateDefinition>(defaultFormTemplate);
            }
            finally
            {
                PrintAdvicesFilter.SuppressUIPropertyChanged = false;
            } 
        }

        public void UpdateFilter(UIPrintAdvicesEmailFilter filter)
        {
            PrintAdvicesFilter.UpdateFilter(filter);
            // Records the copied template's name as the last used form for the current payment
            // type before the comparison below.
            LastUsedForm = PrintAdvicesFilter.FormTemplateDefinition.FormTemplateName;
            // When the filter's template instance differs from the one passed in, SetFormTemplate
            // chooses one for the current payment type.
            if (PrintAdvicesFilter.FormTemplateDefinition != filter.FormTemplateDefinition)
            {
                SetFormTemplate();    
            }
            

        }

        //Storing a list of items on which Email is sent.
        public IList<UIPrintAdvicesEmailSummary> EmailSentItems
        {
            get
            {
                return _emailSentItems;
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Outside the email context the base step is skipped, so the container is left
            // untouched and no validation results are added.
            if (!Context.IsPrintAdvicesEmailContext) return;

            base.SetContainerWithObjectsToProcess(container, results);
            var printAdvicesContainer = container as IPrintAdvicesEmailContainer;
            if (printAdvicesContainer == null) return;

            // Maps the screen filter to the container's filter. Values outside the three cases
            // leave the container's filter as it was.
            if (PrintAdvicesFilter.PaymentType == PaymentTypeFilter.All)
            {
                printAdvicesContainer.PrintAdvicesEmailPaymentTypeFilter = PrintAdvicesEmailPaymentTypeFilter.All;
            }
            else if (PrintAdvicesFilter.PaymentType == PaymentTypeFilter.Bpay)
            {
                printAdvicesContainer.PrintAdvicesEmailPaymentTypeFilter = PrintAdvicesEmailPaymentTypeFilter.BPay;
            }
            else if (PrintAdvicesFilter.PaymentType == PaymentTypeFilter.Cheque)
            {
                printAdvicesContainer.PrintAdvicesEmailPaymentTypeFilter = PrintAdvicesEmailPaymentTypeFilter.Cheque;
            }
            
            var checkedItemsBO = new List<IPrintAdvicesEmailSummary>();
            // Only the rows from the last send go into the container, not all checked rows, and
            // they are marked for update.
            EmailSentItems.ForEach(x => checkedItemsBO.Add(x.BusinessObject));
            printAdvicesContainer.PrintAdvicesEmail = checkedItemsBO;
            printAdvicesContainer.PrintingDocumentAction = DocumentAction.Update;

            // Local validation from DataRecord is added only when it supports it, then the
            // filter's own results.
            var pFilter = DataRecord as IUIValidatableLocal;
            if (pFilter != null)
            {
                results.AddRange(pFilter.ValidationResultsLocal());
            }
            results.AddRange(PrintAdvicesFilter.ValidationResults());
        }

        public bool TransactionsCantBeChanged
        {
            // With no company preferences this returns false.
            get { return CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions; }
        }

        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            // Created on first read with the current Context and kept after that.
            get { return _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context)); }
            set { _companyDefaultFormClientService = value; }
        }

        public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(formType, formName);
        }

        public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(formType, formName);
        }

		private string LastUsedForm
		{
			get
			{
                // Bill-pay and all each have their own stored form type; cheque and any other
                // value share the cheque printing type.
                switch (PrintAdvicesFilter.PaymentType)
                {
                    case PaymentTypeFilter.Bpay:
                        return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.SupplierPaymentRemittancePrinting, null);
                    case PaymentTypeFilter.All:
                        return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.SupplierPaymentRemittanceChequePrinting, null);
                    default:
                        return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.SupplierPaymentChequePrinting, null);
                }
			}
            set
            {
                switch (PrintAdvicesFilter.PaymentType)
                {
                    case PaymentTypeFilter.Bpay:
                        CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.SupplierPaymentRemittancePrinting, value);
                        break;
                    case PaymentTypeFilter.All:
                        CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.SupplierPaymentRemittanceChequePrinting, value);
                        break;
                    default:
                        CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.SupplierPaymentChequePrinting, value);
                        break;
                }
            }
		}

        public bool ConfirmChangeExistingEmail(IMessageBoxAlert msgBox)
        {
            // The bill-pay question is about the remittance email and the other question is about
            // the card; the method returns true only on Yes.
            var msg = PrintAdvicesFilter.PaymentType == PaymentTypeFilter.Bpay ?
                Languages.PrintAdvicesEmail_UpdateCardRemittanceEmailQuestion : 
                Languages.PrintAdvicesEmail_UpdateCardQuestion;

            return  msgBox.Show(MessageBoxAlertType.Confirmation, msg, MessageBoxAlertButtons.YesNo) == DialogResult.Yes;
        }

        /// <summary>
        /// Send emails using smart or legacy email process.
        /// </summary>
        public bool SendEmails()
        {
            var result = false;
            EmailSentItems.Clear();
            if (_notificationHelper == null)
            {
                // Created here when no helper was injected.
                _notificationHelper = new NotificationHelper(Context);
            }

            Action action;
            if (_notificationHelper.IsSmartEmail)
            {
                // The lambda writes the captured result. The spinner runs the action before
                // returning, so result is set by the time it is returned.
                action = () => { result = SendEmailsInOneBatch(); };
            }
            else
            {
                action = () => { result = SendEmailsOneByOne(); };
            }
            PerformActionWithWaitAnimationSpinner(action);

            return result;
        }

        private bool SendEmailsInOneBatch()
        {
            // All checked rows go out in one notification call. On success every row is added and
            // saved; on failure nothing is saved and the rows stay checked.
            EmailSentItems.Clear();
            var checkedItems = CheckedItems.OfType<UIPrintAdvicesEmailSummary>().ToList();
            if (!ValidateEmails(checkedItems))
                return false;
            var template = GetTemplate();
            // Every row gets the same template and the attachment name "Remittance.pdf".
            var onlineEmailDetails = checkedItems.Select(item => GetOnlineEmailDetail(item, template, "Remittance.pdf")).ToList();

            // The empty dictionary passes no extra values to the notification.
            if (_notificationHelper.SendNotification(onlineEmailDetails, new Dictionary<string, object>()))
            {
                EmailSentItems.AddRange(checkedItems);
                SaveChanges(EmailSentItems);
                return true;
            }
            return false;
        }

        private bool SendEmailsOneByOne()
        {
            try
            {
                EmailSentItems.Clear();
                var checkedItems = CheckedItems.OfType<UIPrintAdvicesEmailSummary>().ToList();
                var itemOriginalCount = checkedItems.Count();
                var template = PrintAdvicesFilter.FormTemplateDefinition.BusinessObject;
                foreach (var item in checkedItems)
                {
                    // Each message prints one copy of the form for that row's Id.
                    var formPrintingParams = new FormPrintingParams(item.Id) { NoOfCopies = 1 };
                    // The resource type comes from GetPaymentType rather than the filter, and is
                    // the same for every row.
                    var resourceType = ConvertToResourceType(GetPaymentType(EntInfo, PaymentTypeFilter.Bpay));
                    var emailDetail = new MessageWithFormParameters
                    {
                        To = item.GridEmailAddress,
                        Subject = item.Subject,
                        Body = item.Message,
                        PdfFileName = "Remittance.pdf",
                        ResourceType = resourceType,
                        FormTemplateDefinition = template,
                        FormPrintingParams = formPrintingParams
                    };

                    if (_notificationHelper.SendMessageWithForm(emailDetail))
                    {
                        // Unchecking a sent row is how failures are found after the loop.
                        item.Checked = false;
                        EmailSentItems.Add(item);
                    }
                }

                if (EmailSentItems.Any())
                {
                    SaveChanges(EmailSentItems);
                }

                // Rows still checked failed. Example: 5 checked and 2 fail gives a warning with
                // counts 2 and 5 and a false result, while the 3 sent rows are already saved.
                var failedItems = checkedItems.Where(x => x.Checked).ToList();
                if (failedItems.Any())
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Warning, String.Format(Languages.SalesPurchasesEmailView_ErrorSendingEmail, failedItems.Count(),itemOriginalCount));
                    return false;
                }

                return true;
            }
            catch (HuxleyApplicationException exception)
            {
                // When the Outlook sending dialog is open, an information message is shown and
                // true is returned. Rows sent before the exception stay in EmailSentItems, but the
                // save after the loop is not reached; other exceptions are rethrown.
                if (exception.ExceptionCode == ExceptionCodes.ECR_OutlookEmailProviderSendingEmailDialogOpen)
                {
                    MessageBoxAlert.Show(MessageBoxAlertType.Information, Languages.EmailOutlook_DialogOpen, Languages.EmailOutlook_DialogOpen_Title);
                    return true;
                }

                throw exception;
            }

        }
        private bool ValidateEmails(List<UIPrintAdvicesEmailSummary> items)
        {
            return true;
        }
        private FormTemplateDefinition GetTemplate()
        {
            // Falls back to a new global template when the filter has no template or its business
            // object is null.
            var template = new FormTemplateDefinition(FormTemplateType.Global);
            var pFilter = PrintAdvicesFilter.FormTemplateDefinition;
            if (pFilter != null && pFilter.BusinessObject != null)
            {
                template = pFilter.BusinessObject;
            }
            return template;
        }

        protected NotificationDetail GetOnlineEmailDetail(UIPrintAdvicesEmailSummary item, FormTemplateDefinition template, string filename)
        {
            // The resource type here comes from the filter's payment type, and the category and
            // subcategory are passed as their enum names.
            return new NotificationDetail(item.Uid, null, item.ChequeNumber, LayoutType.Unknown,
                ConvertToResourceType(PrintAdvicesFilter.PaymentType),
                filename, template.FormTemplateName, item.Message, item.Subject, item.GridEmailAddress,
                template.TemplateInfo.Category.ToString(),
                template.TemplateInfo.SubCategory.ToString());
        }
        private EmailResourceType ConvertToResourceType(PaymentTypeFilter type)
        {
            // Unmapped payment types give Unknown.
            switch (type)
            {
                case PaymentTypeFilter.All:
                    return EmailResourceType.Supplier_Payment_Remittance;
                case PaymentTypeFilter.Bpay:
                    return EmailResourceType.Remittance_Advice;
                case PaymentTypeFilter.Cheque:
                    return EmailResourceType.Supplier_Payment_Cheque;
            }

            return EmailResourceType.Unknown;
        }

        public void PerformActionWithWaitAnimationSpinner(Action action, bool disableForm = false)
        {
            // The wait animation is disposed when the action finishes or throws; the form stays
            // enabled unless disableForm is true.
            using (Context.Presenter.CreateWaitAnimation(null, disableForm, true, true, ""))
            {
                action();
            }
        }
    }
}
