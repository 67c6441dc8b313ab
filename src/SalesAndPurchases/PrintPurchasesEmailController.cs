/*
 * Drives a screen that lists purchase documents (bills, orders, quotes) to be emailed, keeps the
 * user's edits across reloads, and sends the checked rows. The list comes from a print-purchases
 * container that the context builds from two filters read from the session store. Any filter
 * property change reloads the list. Before each reload the current rows are snapshotted; after the
 * reload, default subject and body text is applied and then user edits are copied back from the
 * snapshot. Sending builds one notification per checked row, passes them to a notification helper,
 * and on success saves the sent rows through the container with the send-email action set.
 */
namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using VALNEVIK.Huxley.ApplicationServices.Container.API;
  using VALNEVIK.Huxley.API;
  using VALNEVIK.Huxley.API.Core;
  using VALNEVIK.Huxley.API.Core.Validation;
  using VALNEVIK.Huxley.API.Entities;
  using VALNEVIK.Huxley.API.Entities.Notification;
  using VALNEVIK.Huxley.API.Services.Core;
  using VALNEVIK.Huxley.API.Services.Entities;
  using VALNEVIK.Huxley.API.Services.ValueObjects.Dispatchers;
  using VALNEVIK.Huxley.API.Services.ValueObjects.Exceptions;
  using VALNEVIK.Huxley.Presentation.API;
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
  using VALNEVIK.Huxley.UI.Model.Context;
  using VALNEVIK.Huxley.UI.Model.Facades.Common;
  using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;
  using VALNEVIK.Huxley.UI.Model.Facades.Setup.Preferences;
  using VALNEVIK.Huxley.UI.Utilities;
  using VALNEVIK.Huxley.Utilities;
  using VALNEVIK.Huxley.API.Enums;
  using VALNEVIK.Huxley.API.ValueObjects;
  using VALNEVIK.Huxley.UI.Resources;

  /// <summary>
  /// Rows are UIPrintPurchaseEmailSummary objects wrapping IPrintPurchasesEmailSummary business
  /// objects, so DataList, the saving and the validation all work on that pair.
  /// </summary>
  public class PrintPurchasesEmailController : BaseControllerBusinessObject<IPresentationPrintEmailService, Presentation.API.PresentationEntities.IPrintPurchasesEmailSummary, UIPrintPurchaseEmailSummary>,
    ICheckedItemController,
    ICompanyDefaultFormController
  {
    /// <summary>
    /// Filled only by a send, after clearing, and read by SetContainerWithObjectsToProcess when the
    /// container is built, so it holds exactly the rows of the latest send.
    /// </summary>
    private readonly IList<UIPrintPurchaseEmailSummary> _emailSentItems = new List<UIPrintPurchaseEmailSummary>();
    private INotificationHelper _notificationHelper;
    private UIPrintPurchasesFilter _printPurchasesFilter;
    /// <summary>
    /// Ids of rows checked before a reload; OnAfterDataListLoaded uses them once to re-check rows,
    /// then sets the field back to null.
    /// </summary>
    private List<int> _oldCheckedItemsId;
    /// <summary>
    /// Snapshot of rows by Id, taken before a reload and read after it, so edited subjects,
    /// messages and addresses outlive the refresh.
    /// </summary>
    private Dictionary<int, UIPrintPurchaseEmailSummary> _summariesBeforeUpdate;
    /// <summary>
    /// Set only by ResetFormTemplateType and read by SetFormTemplate when it asks for template
    /// definitions.
    /// </summary>
    private FormSubCategories _subCategory;
    private ICompanyDefaultFormClientService _companyDefaultFormClientService;

    /// <summary>
    /// Narrows the base context. The cast throws if the controller was given any other context
    /// type.
    /// </summary>
    public new PrintPurchasesContext Context
    {
      get
      {
        return (PrintPurchasesContext)base.Context;
      }
    }

    /// <summary>
    /// Loading runs on a background worker, and the completion handler is what applies defaults and
    /// restores edits after each load.
    /// </summary>
    public PrintPurchasesEmailController()
    {
      LoadDataOnBackgroundWorker = true;
      OnDataListLoadCompleted += PrintStatementsEmailController_OnDataListLoadCompleted;
    }

    /// <summary>
    /// Lets a caller supply the helper. If none is set, SendEmails creates one from the context on
    /// first use.
    /// </summary>
    internal void SetNotificationHelper(INotificationHelper notificationHelper)
    {
      _notificationHelper = notificationHelper;
    }

    /// <summary>
    /// Starts from a new filter and lets the session store update it from the
    /// PrintPurchasesFilterEmail key. That key is separate from the one the PrintPurchasesFilter
    /// getter reads.
    /// </summary>
    private UIPrintPurchasesFilter GetPrintFilterCachedObject()
    {
      UIPrintPurchasesFilter printPurchasesFilter = new UIPrintPurchasesFilter();

      printPurchasesFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.PrintPurchasesFilterEmail, printPurchasesFilter);

      return printPurchasesFilter;
    }

    /// <summary>
    /// Built lazily on first read. Later reads return the same instance, so the filter keeps its
    /// change subscription.
    /// </summary>
    public UIPrintPurchasesFilter PrintPurchasesFilter
    {
      get
      {
        if (_printPurchasesFilter == null)
        {
          _printPurchasesFilter = new UIPrintPurchasesFilter();
          _printPurchasesFilter.SetContext(Context);

          //See if we can retrieve a filter for purchases from the session store. 
          _printPurchasesFilter = SessionStore.GetUpdatedIUIObject(StoreKeys.PrintPurchasesEmailFilter, _printPurchasesFilter);

          // IsBlankType stays true while the container is fetched and is cleared on the way out of
          // every get. Only this first-time setup sees it as true.
          _printPurchasesFilter.IsBlankType = true;

          var cachedFilter = this.GetPrintFilterCachedObject();
          // The purchase type comes from the container's current email purchase type when a
          // container exists. Otherwise the type restored from the session stays.
          IPrintPurchasesContainer container = Context.GetPrintPurchasesContainer(cachedFilter.ConvertToDtO(), _printPurchasesFilter.ConvertToDtO());
          if (container != null)
          {
            _printPurchasesFilter.PurchaseType = container.CurrentEmailPurchaseType;
          }

          // Subscribed only when the filter is created here. A filter assigned through the setter
          // gets no reload handler.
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

    /// <summary>
    /// Returns a copy bound to this context, so a dialog can edit it without firing reloads.
    /// UpdateFilter copies it back.
    /// </summary>
    public UIPrintPurchasesFilter ClonePrintPurchasesFilter()
    {
      var clonedFilter = new UIPrintPurchasesFilter();
      clonedFilter.SetContext(Context);

      return clonedFilter.Clone(PrintPurchasesFilter);
    }

    /// <summary>
    /// Runs after the base has loaded the list. Re-checks the rows whose Ids were recorded in
    /// OnResetData, matching by Id only.
    /// </summary>
    protected override void OnAfterDataListLoaded(Model.Facades.Base.UIModelList<UIPrintPurchaseEmailSummary, Presentation.API.PresentationEntities.IPrintPurchasesEmailSummary> list)
    {
      base.OnAfterDataListLoaded(list);

      if (_oldCheckedItemsId != null)
      {
        foreach (var summary in list.Where(a => _oldCheckedItemsId.Contains(a.Id)))
        {
          summary.Checked = true;
        }

        _oldCheckedItemsId = null;
      }
    }

    /// <summary>
    /// Worked out again on each read, so it follows check-box changes and is empty when nothing is
    /// checked.
    /// </summary>
    public IEnumerable<IUICheckable> CheckedItems
    {
      get
      {
        return DataList.Cast<IUICheckable>().Where(s => s.Checked);
      }
    }

    /// <summary>
    /// Any property change on the working filter triggers a full reset and reload.
    /// </summary>
    private void Filter_PropertyChanged(object sender, UIPropertyChangedEventArgs e)
    {
      ResetData(true);
    }

    /// <summary>
    /// Reads the backing field directly, not the property, so the filter must already have been
    /// created through the PrintPurchasesFilter getter.
    /// </summary>
    protected override IEnumerable<Presentation.API.PresentationEntities.IPrintPurchasesEmailSummary> GetDataObjectList()
    {
      var filter = _printPurchasesFilter.ConvertToDtO();
      var cachedFilter = GetPrintFilterCachedObject();

      IPrintPurchasesContainer container = Context.GetPrintPurchasesContainer(cachedFilter.ConvertToDtO(), filter);
      // With no container the method returns null rather than an empty sequence, and the base list
      // load deals with that.
      if (container == null)
      {
        return null;
      }

      return container.EmailSummaryForPurchaseOrders;
    }

    /// <summary>
    /// The order matters. Checked Ids and the row snapshot are taken from the old DataList before
    /// the base reset replaces it. Context caches are cleared first so the reload fetches fresh
    /// data.
    /// </summary>
    protected override void OnResetData(bool repopulateOnly)
    {
      if (IsDataListLoaded)
      {
        _oldCheckedItemsId = DataList.Where(x => x.Checked).Select(x => x.Id).ToList();
      }

      Context.ResetCachedObjects();

      UpdateCachedSummaries();

      base.OnResetData(repopulateOnly);
    }

    /// <summary>
    /// Adds or overwrites an entry per current row, keyed by Id. Entries for rows that are no
    /// longer present stay until the load-completed handler clears the dictionary.
    /// </summary>
    private void UpdateCachedSummaries()
    {
      if (_summariesBeforeUpdate == null)
      {
        _summariesBeforeUpdate = new Dictionary<int, UIPrintPurchaseEmailSummary>();
      }

      foreach (var summary in DataList)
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

    /// <summary>
    /// Chooses the body and subject from company preferences by document type. A row of any other
    /// type keeps its values. Example: a bill numbered 00042 with the number option on gets the
    /// subject "Bill 00042; " followed by the preference subject.
    /// </summary>
    private void SetDefaultSubjectAndMessage(UIPrintPurchaseEmailSummary summary)
    {
      if (summary.Type == Presentation.API.PresentationEntities.PrintSource.Invoice)
      {
        summary.Message = CompanyPreferences.DefaultPurchaseInvoiceEmailBody;
        if (CompanyPreferences.IncludePurchaseNumberInEmail)
        {
          summary.Subject = $"Bill {summary.PurchaseNumber}; {CompanyPreferences.DefaultPurchaseInvoiceEmailSubject}";
        }
        else
        {
          summary.Subject = CompanyPreferences.DefaultPurchaseInvoiceEmailSubject;
        }
      }

      if (summary.Type == Presentation.API.PresentationEntities.PrintSource.Order)
      {
        summary.Message = CompanyPreferences.DefaultPurchaseOrderEmailBody;
        if (CompanyPreferences.IncludePurchaseOrderNumberInEmail)
        {
          summary.Subject = $"Order {summary.PurchaseNumber}; {CompanyPreferences.DefaultPurchaseOrderEmailSubject}";
        }
        else
        {
          summary.Subject = CompanyPreferences.DefaultPurchaseOrderEmailSubject;
        }
      }

      if (summary.Type == Presentation.API.PresentationEntities.PrintSource.Quote)
      {
        summary.Message = CompanyPreferences.DefaultPurchaseQuoteEmailBody;
        if (CompanyPreferences.IncludePurchaseQuoteNumberInEmail)
        {
          summary.Subject = $"Quote {summary.PurchaseNumber}; {CompanyPreferences.DefaultPurchaseQuoteEmailSubject}";
        }
        else
        {
          summary.Subject = CompanyPreferences.DefaultPurchaseQuoteEmailSubject;
        }
      }
    }

    /// <summary>
    /// Defaults are applied to every row first, then overwritten with snapshot values. The snapshot
    /// is used only when the Id matches and the purchase number is the same, so a reused Id for
    /// another document gets defaults.
    /// </summary>
    private void PrintStatementsEmailController_OnDataListLoadCompleted(object sender, EventArgs e)
    {
      foreach (var summary in DataList)
      {
        this.SetDefaultSubjectAndMessage(summary);
        if (_summariesBeforeUpdate != null && _summariesBeforeUpdate.ContainsKey(summary.Id))
        {
          var backupSummary = _summariesBeforeUpdate[summary.Id];
          if (backupSummary != null && backupSummary.PurchaseNumber == summary.PurchaseNumber)
          {
            summary.Checked = backupSummary.Checked;
            summary.Subject = backupSummary.Subject;
            summary.Message = backupSummary.Message;
            summary.SelectedEmailAddress = backupSummary.SelectedEmailAddress;
            summary.GridEmailAddress = backupSummary.GridEmailAddress;

            // Email addresses are copied only when the snapshot holds text, so an address that was
            // blank before does not wipe one the reload brought in.
            if (!string.IsNullOrEmpty(backupSummary.EmailAddress1))
            {
              summary.EmailAddress1 = backupSummary.EmailAddress1;
            }
            if (!string.IsNullOrEmpty(backupSummary.EmailAddress2))
            {
              summary.EmailAddress2 = backupSummary.EmailAddress2;
            }
            if (!string.IsNullOrEmpty(backupSummary.EmailAddress3))
            {
              summary.EmailAddress3 = backupSummary.EmailAddress3;
            }
            if (!string.IsNullOrEmpty(backupSummary.EmailAddress4))
            {
              summary.EmailAddress4 = backupSummary.EmailAddress4;
            }
            if (!string.IsNullOrEmpty(backupSummary.EmailAddress5))
            {
              summary.EmailAddress5 = backupSummary.EmailAddress5;
            }
          }
        }
      }

      // The snapshot is dropped and rebuilt from the new rows, so the next reset starts from what
      // is now shown.
      this._summariesBeforeUpdate = null;

      UpdateCachedSummaries();
    }

    /// <summary>
    /// Returns a list of pairs, one per PurchaseType value in declaration order, each with its
    /// localised text. It is typed as object, as a binding source would accept.
    /// </summary>
    public object GetPurchaseTypeList()
    {
      var purchaseType = new List<KeyValuePair<Presentation.API.PresentationEntities.PurchaseType, string>>();

      foreach (Presentation.API.PresentationEntities.PurchaseType purchase in Enum.GetValues(typeof(Presentation.API.PresentationEntities.PurchaseType)))
      {
        purchaseType.Add(new KeyValuePair<Presentation.API.PresentationEntities.PurchaseType, string>(purchase, purchase.GetLocalisedText(ProductProfile)));
      }

      return purchaseType;
    }

    /// <summary>
    /// Returns null for a null summary. Otherwise it returns one entry per EmailAddressNames value,
    /// in declaration order.
    /// </summary>
    public List<KeyValuePair<EmailAddressNames, string>> GetEmailAddressNamesList(UIPrintPurchaseEmailSummary summary)
    {
      if (summary != null)
      {
        IDictionary<int, string> emails = new Dictionary<int, string>();

        emails.Add(1, summary.EmailAddress1);
        emails.Add(2, summary.EmailAddress2);
        emails.Add(3, summary.EmailAddress3);
        emails.Add(4, summary.EmailAddress4);
        emails.Add(5, summary.EmailAddress5);

        List<KeyValuePair<EmailAddressNames, string>> names = new List<KeyValuePair<EmailAddressNames, string>>();

        int index = 1;
        foreach (EmailAddressNames name in Enum.GetValues(typeof(EmailAddressNames)))
        {
          if (emails.ContainsKey(index))
          {
            names.Add(new KeyValuePair<EmailAddressNames, string>(name, name.GetLocalisedText(this.ProductProfile) + " " + emails[index]));
          }
          else
          {
            names.Add(new KeyValuePair<EmailAddressNames, string>(name, name.GetLocalisedText(this.ProductProfile)));
          }

          index++;
        }

        return names;
      }

      return null;
    }

    /// <summary>
    /// Writes the address into the card's address table under the key emailNumber + 1, creating a
    /// new address there if none exists. Example: emailNumber 2 writes address key 3. Nothing
    /// happens if the service or the card cannot be found.
    /// </summary>
    public void UpdateEmailAddressOnCard(string emailAddress, int emailNumber, UIPrintPurchaseEmailSummary summary)
    {
      ICardService cardService = Context.CreateService<ICardService>(false);

      if (cardService != null)
      {
        ICard bo = cardService.GetItemById(summary.CardId);

        if (bo != null)
        {
          IAddress address;

          if (!bo.Addresses.ContainsKey(emailNumber + 1))
          {
            bo.Addresses.Add(emailNumber + 1, cardService.GetNewAddress());
            address = bo.Addresses[emailNumber + 1];
          }
          else
          {
            address = bo.Addresses[emailNumber + 1];
          }

          if (address != null)
          {
            address.Email = emailAddress;

            cardService.UpdateItem(bo);
          }
        }
      }
    }

    public IList<UIPrintPurchaseEmailSummary> EmailSentItems
    {
      get { return _emailSentItems; }
    }

    /// <summary>
    /// Adds to the base results a warning on GridEmailAddress for each checked row with a blank
    /// address. Unchecked rows are never flagged. Each object passed in is cast to
    /// UIPrintPurchaseEmailSummary, so any other type throws.
    /// </summary>
    protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(IEnumerable<IUIObject> uiObjects)
    {
      List<IUIValidationResult> results = new List<IUIValidationResult>(base.SaveChangesPreValidateObjectsToSave(uiObjects));

      foreach (UIPrintPurchaseEmailSummary item in uiObjects)
      {
        bool isValid = true;
        if (string.IsNullOrEmpty(item.GridEmailAddress))
        {
          if (item.Checked)
          {
            isValid = false;
          }
        }
        if (!isValid)
        {
          IUIValidationResult result = new UIValidationResult
          (item,
            nameof(item.GridEmailAddress),
            Severity.Warning,
            UIValidationCode.ValueCannotBeBlank,
            null,
            UIViewType.All);
          results.Add(result);
        }
      }

      return results;
    }

    /// <summary>
    /// Clears the context caches and reapplies the defaults to every row. This overwrites any
    /// subject or message the user typed.
    /// </summary>
    public void CompanyPreferencesUpdated()
    {
      Context.ResetCachedObjects();
      foreach (var summary in DataList)
      {
        SetDefaultSubjectAndMessage(summary);
      }
    }

    /// <summary>
    /// Maps the filter's purchase type to a form subcategory and throws for any value outside Item,
    /// Service and Both.
    /// </summary>
    public void ResetFormTemplateType()
    {
      switch (PrintPurchasesFilter.PurchaseType)
      {
        case Presentation.API.PresentationEntities.PurchaseType.Item:
          _subCategory = FormSubCategories.PurchaseItemPrint;
          break;
        case Presentation.API.PresentationEntities.PurchaseType.Service:
          _subCategory = FormSubCategories.PurchaseServicePrint;
          break;
        case Presentation.API.PresentationEntities.PurchaseType.Both:
          _subCategory = FormSubCategories.PurchaseEitherPrint;
          break;
        default:
          throw new Exception("NotAvailable");
      }
    }

    /// <summary>
    /// The suppression flag keeps this method's change to the selected template from firing
    /// Filter_PropertyChanged and reloading the list. The finally block turns the flag off on every
    /// path, early returns included.
    /// </summary>
    public void SetFormTemplate()
    {
      try
      {
        this.PrintPurchasesFilter.SuppressUIPropertyChanged = true;

        var lastUsedForm = this.LastUsedForm;
        // Leaves the selection alone when it already names the last used form for the current
        // purchase type.
        if (this.PrintPurchasesFilter.SelectedFormforCheque != null && this.PrintPurchasesFilter.SelectedFormforCheque.FormTemplateName == lastUsedForm)
        {
          return;
        }

        var formList =
          RFFactory.GetFormsFactory().GetFormTemplateDefinitions(
            FormCategories.Banking, _subCategory).ToList();

        if (!formList.Any())
        {
          return;
        }

        // Prefers the template named as last used and otherwise takes the first one listed.
        // Templates come from the Banking category with the subcategory from
        // ResetFormTemplateType.
        var lastUsedFormTemplate = formList.FirstOrDefault(t => t.FormTemplateName == LastUsedForm);

        var templateDefinition = lastUsedFormTemplate ?? formList.FirstOrDefault();

        this.PrintPurchasesFilter.SelectedFormforCheque = this.ConstructUIModel<FormTemplateDefinition, VALNEVIK.Huxley.UI.Model.Facades.Reporting.UIFormTemplateDefinition>(templateDefinition);
      }
      finally
      {
        this.PrintPurchasesFilter.SuppressUIPropertyChanged = false;
      }
    }

    /// <summary>
    /// Copies the edited filter in, then stores its template name as last used for the current
    /// purchase type. SelectedFormforCheque must be set by this point, or reading its name throws.
    /// </summary>
    public void UpdateFilter(UIPrintPurchasesFilter filter)
    {
      this.PrintPurchasesFilter.UpdateFilter(filter);
      this.LastUsedForm = this.PrintPurchasesFilter.SelectedFormforCheque.FormTemplateName;
      //if we need to change form template
      //if the selected formtemplate isn't the same as last we have to changed it in the controller otherwise UI wont show the selected template
      if (this.PrintPurchasesFilter.SelectedFormforCheque != filter.SelectedFormforCheque)
      {
        this.SetFormTemplate();
      }
    }

    /// <summary>
    /// Only runs in an email context. It replaces both container lists, so the print list goes
    /// empty and the email list holds only the business objects of the rows just sent.
    /// </summary>
    protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
    {
      if (!Context.IsEmailContext)
      {
        return;
      }

      base.SetContainerWithObjectsToProcess(container, results);
      IPrintPurchasesContainer printPurchasesContainer = container as IPrintPurchasesContainer;

      if (printPurchasesContainer == null)
      {
        return;
      }

      printPurchasesContainer.CurrentDocumentAction = DocumentAction.SendEmail;
      printPurchasesContainer.EmailSummaryForPurchaseOrders = new List<Presentation.API.PresentationEntities.IPrintPurchasesEmailSummary>();
      printPurchasesContainer.PrintSummaryForPurchaseOrders = new List<Presentation.API.PresentationEntities.IPrintPurchasesSummary>();

      foreach (var summary in EmailSentItems)
      {
        printPurchasesContainer.EmailSummaryForPurchaseOrders.Add(summary.BusinessObject);

        // Local validation results from each business object are added to the shared list, so
        // problems on sent rows come out with the save.
        var emailSummary = summary.BusinessObject as IUIValidatableLocal;
        if (emailSummary != null)
        {
          results.AddRange(emailSummary.ValidationResultsLocal());
        }
      }
    }

    /// <summary>
    /// After a successful save every row, sent or not, is marked clean.
    /// </summary>
    protected override void OnProcessContainerSuccess()
    {
      base.OnProcessContainerSuccess();

      foreach (var summary in DataList)
      {
        summary.ResetIsDirty();
      }
    }

    /// <summary>
    /// Read and written under the current filter purchase type, so changing the type switches which
    /// stored form name is used.
    /// </summary>
    private string LastUsedForm
    {
      get => this.GetStoredLastUsedFormByStatementType(this.PrintPurchasesFilter.PurchaseType);
      set => this.SetStoredLastUsedFormByStatementType(this.PrintPurchasesFilter.PurchaseType, value);
    }

    /// <summary>
    /// Created on first read from the current context unless one has been injected through the
    /// setter.
    /// </summary>
    public ICompanyDefaultFormClientService CompanyDefaultFormClientService
    {
      get
      {
        return this._companyDefaultFormClientService ?? (this._companyDefaultFormClientService = new CompanyDefaultFormClientService(this.Context));
      }
      set => _companyDefaultFormClientService = value;
    }
    public string GetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType)
    {
      return this.CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType);
    }

    public void SetStoredLastUsedForm(CompanyDefaultFormType CompanyDefaultFormType, string value)
    {
      this.CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType,value);
    }

    /// <summary>
    /// Item maps to PurchaseItemPrint and Service to PurchaseServiceOnly. Every other type, Both
    /// included, maps to PurchaseServicePrint. The setter below uses the same mapping, so a name
    /// stored for a type reads back for that type.
    /// </summary>
    public string GetStoredLastUsedFormByStatementType(Presentation.API.PresentationEntities.PurchaseType purchaseType)
    {
      switch (purchaseType)
      {
        case Presentation.API.PresentationEntities.PurchaseType.Item:
          return this.GetStoredLastUsedForm(CompanyDefaultFormType.PurchaseItemPrint);
        case Presentation.API.PresentationEntities.PurchaseType.Service:
          return this.GetStoredLastUsedForm(CompanyDefaultFormType.PurchaseServiceOnly);
        default:
          return this.GetStoredLastUsedForm(CompanyDefaultFormType.PurchaseServicePrint);
      }
    }

    public void SetStoredLastUsedFormByStatementType(Presentation.API.PresentationEntities.PurchaseType purchaseType, string value)
    {
      switch (purchaseType)
      {
        case Presentation.API.PresentationEntities.PurchaseType.Item:
          this.SetStoredLastUsedForm(CompanyDefaultFormType.PurchaseItemPrint, value);
          break;
        case Presentation.API.PresentationEntities.PurchaseType.Service:
          this.SetStoredLastUsedForm(CompanyDefaultFormType.PurchaseServiceOnly, value);
          break;
        default:
          this.SetStoredLastUsedForm(CompanyDefaultFormType.PurchaseServicePrint, value);
          break;
      }
    }
    /// <summary>
    /// Returns false without saving when validation fails or the helper reports failure. On success
    /// every checked row is added to EmailSentItems and saved, and SetContainerWithObjectsToProcess
    /// marks that save as a send-email action.
    /// </summary>
    public bool SendEmails()
    {
      EmailSentItems.Clear();

      var items = this.CheckedItems.OfType<UIPrintPurchaseEmailSummary>().ToList();

      if (!this.ValidateEmails(items))
      {
        return false;
      }

      // One template is read from the filter and shared by all notifications. Each gets a PDF file
      // name built from the document type and number.
      var template = this.GetTemplate();
      var notifications =
        items.Select(item =>
          this.GetOnlineEmailDetail(
            item,
            template,
            NotificationHelper.GeneratePdfFilename(item.Type, item.PurchaseNumber)))
        .ToList();
      if (_notificationHelper == null)
      {
        _notificationHelper = new NotificationHelper(Context);
      }

      // The result covers the whole batch. Rows are recorded as sent only when the helper returns
      // true for all notifications together.
      if (_notificationHelper.SendNotification(notifications, new Dictionary<string, object>()))
      {
        this.EmailSentItems.AddRange(items);
        this.SaveChanges(this.EmailSentItems);

        return true;
      }

      return false;
    }

    private bool ValidateEmails(List<UIPrintPurchaseEmailSummary> items)
    {
      return true;
    }

    /// <summary>
    /// Falls back to a new definition when no template or business object is selected, so callers
    /// always get an instance.
    /// </summary>
    private FormTemplateDefinition GetTemplate()
    {
      var template = new FormTemplateDefinition();
      var selectedTemplate = PrintPurchasesFilter.SelectedFormforCheque;
      if (selectedTemplate != null && selectedTemplate.BusinessObject != null)
      {
        template = selectedTemplate.BusinessObject;
      }

      return template;
    }

    /// <summary>
    /// Layout comes from the filter's purchase type and the resource type from the row's document
    /// type. The address sent to is the grid address, not one of the numbered card addresses.
    /// </summary>
    protected NotificationDetail GetOnlineEmailDetail(UIPrintPurchaseEmailSummary item, FormTemplateDefinition template, string filename)
    {
      return new NotificationDetail(
        item.Uid,
        null, // Cannot use p2p sending as template is in UI Assembly cannot attach to email
        item.PurchaseNumber,
        this.ConvertToLayoutType(this.PrintPurchasesFilter.PurchaseType),
        this.ConvertToResourceType(item.Type),
        filename,
        template.Name,
        item.Message,
        item.Subject,
        item.GridEmailAddress,
        template.TemplateInfo.Category.ToString(),
        template.TemplateInfo.SubCategory.ToString(),
        false,
        null,
        null,
        null,
        false,
        false);
    }
    /// <summary>
    /// Types outside Item, Service and Both map to LayoutType.None instead of throwing.
    /// </summary>
    private LayoutType ConvertToLayoutType(Presentation.API.PresentationEntities.PurchaseType purchaseType)
    {
      switch (purchaseType)
      {
        case Presentation.API.PresentationEntities.PurchaseType.Item:
          return LayoutType.ItemInvoice;
        case Presentation.API.PresentationEntities.PurchaseType.Service:
          return LayoutType.ServiceInvoice;
        case Presentation.API.PresentationEntities.PurchaseType.Both:
          return LayoutType.ServiceAndItemInvoice;
        default:
          return LayoutType.None;
      }
    }

    /// <summary>
    /// Unmatched document types give EmailResourceType.None.
    /// </summary>
    private EmailResourceType ConvertToResourceType(Presentation.API.PresentationEntities.PrintSource type)
    {
      switch (type)
      {
        case Presentation.API.PresentationEntities.PrintSource.Invoice:
          return EmailResourceType.CheckedPurchasesPrint;
        case Presentation.API.PresentationEntities.PrintSource.Order:
          return EmailResourceType.CheckedPurchaseOrdersEmailSelect;
        case Presentation.API.PresentationEntities.PrintSource.Quote:
          return EmailResourceType.CheckedPurchaseQuotesEmailSelect;
      }
      return EmailResourceType.None;
    }

    /// <summary>
    /// Throws for any purchase type other than the three handled.
    /// </summary>
    private FormPurchaseType ConvertPurchaseType(Presentation.API.PresentationEntities.PurchaseType purchaseType)
    {
      switch (purchaseType)
      {
        case Presentation.API.PresentationEntities.PurchaseType.Item:
          return FormPurchaseType.Item;
        case Presentation.API.PresentationEntities.PurchaseType.Service:
          return FormPurchaseType.Service;
        case Presentation.API.PresentationEntities.PurchaseType.Both:
          return FormPurchaseType.Both;
      }
      throw new Exception("Not Available");
    }

    /// <summary>
    /// Throws for any document type other than Invoice, Order and Quote.
    /// </summary>
    private VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices.FormPurchaseStatus ConvertPrintSourceToPurchaseStatus(Presentation.API.PresentationEntities.PrintSource printSource)
    {
      switch (printSource)
      {
        case Presentation.API.PresentationEntities.PrintSource.Invoice:
          return VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices.FormPurchaseStatus.Invoice;
        case Presentation.API.PresentationEntities.PrintSource.Order:
          return VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices.FormPurchaseStatus.Order;
        case Presentation.API.PresentationEntities.PrintSource.Quote:
          return VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices.FormPurchaseStatus.Quote;
      }
      throw new Exception("Not Available");
    }
    /// <summary>
    /// Sends one message per checked row through the given helper. Each row that sends is unchecked
    /// and recorded, so rows still checked afterwards are the failures. The error message reports
    /// failures against the total, for example 2 of 5.
    /// </summary>
    public bool SendEmailsOld(NotificationHelper notificationHelper)
    {
      try
      {
        EmailSentItems.Clear();

        IEnumerable<UIPrintPurchaseEmailSummary> itemsChecked = CheckedItems.OfType<UIPrintPurchaseEmailSummary>().ToList();

        int totalChecked = itemsChecked.Count();

        // Reads the selected template's business object directly, so a selection must exist before
        // calling.
        FormTemplateDefinition template = this.PrintPurchasesFilter.SelectedFormforCheque.BusinessObject;

        foreach (var item in itemsChecked)
        {
          var formPurchaseParams = new VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices.FormPurchaseParams(item.Id)
          {
            PurchaseStatus = this.ConvertPrintSourceToPurchaseStatus(item.Type),
            PurchaseType = this.ConvertPurchaseType(this.PrintPurchasesFilter.PurchaseType)
          };

          EmailResourceType emailResourceType = this.ConvertToResourceType(item.Type);
          string pdfFilename = NotificationHelper.GeneratePdfFilename(item.Type, item.PurchaseNumber);
          MessageWithFormParameters messageWithFormParameters = new MessageWithFormParameters
          {
            To = item.GridEmailAddress,
            Subject = item.Subject,
            Body = item.Message,
            PdfFileName = pdfFilename,
            ResourceType = emailResourceType,
            FormTemplateDefinition = template,
            FormPrintingParams = formPurchaseParams
          };
          if (notificationHelper.SendMessageWithForm(messageWithFormParameters))
          {
            item.Checked = false;
            this.EmailSentItems.Add(item);
          }
        }

        // Saves only when at least one row went out, and does so before the failure message is
        // shown.
        if (this.EmailSentItems.Any())
        {
          this.SaveChanges(EmailSentItems);
        }

        var itemsNotSent = itemsChecked.Where(x => x.Checked).ToList();

        // Check what items were not sent.
        if (itemsNotSent.Any())
        {
          MessageBoxAlert.Show(MessageBoxAlertType.Critical,
            String.Format(Languages.SalesPurchasesEmailView_ErrorSendingEmail, itemsNotSent.Count(), totalChecked));
          return false;
        }

        return true;
      }

      catch (HuxleyApplicationException hax)
      {
        // When the mail client reports an open dialog, the method returns true after telling the
        // user, so the rows are not sent a second time.
        if (hax.ExceptionCode == ExceptionCodes.OutlookDialogIsOpen)
        {
          MessageBoxAlert.Show(
            MessageBoxAlertType.InformationOK,
            Languages.EmailOutlook_DialogOpen,
            Languages.EmailOutlook_DialogOpen_Title);

          return true; // We will assume the emails are sent, dont want to resend them!
        }
        throw;
      }
    }

    /// <summary>
    /// Runs the action synchronously while the presenter shows a wait animation. The animation is
    /// disposed even when the action throws.
    /// </summary>
    public void PerformActionWithWaitAnimationSpinner(Action action, bool disableForm = false)
    {
      using (Context.Presenter.CreateWaitAnimation(null, disableForm, true, true))
      {
        action.Invoke();
      }
    }
  }
}
