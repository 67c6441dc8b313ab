/*
 * Drives the spend-money form. It supplies the cash payment event that the base controller binds,
 * and fills a new one with defaults from several sources: last-used values kept in the session,
 * and the launching parameters (a bank statement or bank feed line, a payroll amount and date, a
 * bank register helper object, an in-tray document or a recurring schedule). On save it pushes the
 * event back into the spend-money container. OnAfterInitializedController sets the mode flags that
 * GetNewItem, GetDataObject and OnAfterDataRecordCreated read. _lastEventIdRead holds the event id
 * shown before one is assigned, and _lastCreatedId holds the saved record used by printing and
 * marking. In-tray links live in _inTrayContainer and are kept in step with other screens through
 * in-tray notifications.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Cheques;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.ARLive.SmartBills;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Controllers.Setup.Preferences;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using TrackableMetrics = VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Currency;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.VersionIndependent.Utilities.Logging;
using ILogger = VALNEVIK.Huxley.VersionIndependent.Utilities.Logging.ILogger;
using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
using VALNEVIK.Huxley.UI.Controllers.Utils.Controller;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    /// <summary>
    /// Each instance registers itself for in-tray notifications when it is built and must be
    /// removed through OnViewClosing. Until then the UIContext subscriber list holds a reference to
    /// it and keeps delivering notifications to it.
    /// </summary>
    public class SpendMoneyController : BaseControllerEvent<IIntCashPaymentEventService, ICashPaymentEvent, UICashPaymentEventList, UICashPaymentEvent>, ICompanyDefaultFormController, ISupportLinkedDocumentPrefill, IReceiveInTrayNotification, IDoInTrayUnlink
    {
        private readonly ISmartBillsHelper _smartBillsHelper;
        /// <summary>
        /// Captured at construction so that thumbnail continuations run on the synchronization
        /// context of the thread that built the controller.
        /// TaskScheduler.FromCurrentSynchronizationContext throws when that thread has no
        /// synchronization context, so the controller has to be constructed on such a thread.
        /// </summary>
        private readonly TaskScheduler _taskScheduler;
        /// <summary>
        /// The schedule passed in for recording a recurring transaction. GetNewItem reads its
        /// ActionId, and it is only set together with IsInRecurringMode.
        /// </summary>
        private IScheduleList _recurringSource;
        private ICashPaymentEventTemplateService _cashPaymentEventTemplateService;
        /// <summary>
        /// Action id of the template being edited. GetDataObject uses it to load the template's
        /// container, and it is copied into the container on save.
        /// </summary>
        private int _actionId;
        /// <summary>
        /// Id of the record saved by the last successful container processing, or null. Printing,
        /// marking as printed and GetFormReturnValue prefer it over DataRecord.Id. GetNewItem
        /// reloads it once while a print preview is running and then clears it.
        /// </summary>
        private int? _lastCreatedId;
        private string _lastCreatedEventId;
        /// <summary>
        /// Null until first read, then seeded from the user preference. Unlike the other last-used
        /// values, this one lives on the controller rather than in the session store.
        /// </summary>
        private bool? _lastUsedChequeAlreadyPrinted;
        /// <summary>
        /// Copied from the recurring container in GetNewItem. When true, OnAfterDataRecordCreated
        /// keeps the custom number as the event id instead of clearing it.
        /// </summary>
        private bool _useCustomNumber;        
        /// <summary>
        /// Read by GetNewItem and OnAfterDataRecordCreated. While true, the helper-object defaults
        /// are skipped and the event id is not reset to the next number.
        /// </summary>
        public bool PrintPreviewRunning = false;
        /// <summary>
        /// Taken from the recurring container and passed back to the container on save; it is reset
        /// after each successful save.
        /// </summary>
        private bool _updateTemplateOnSave;
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private ICompanyDefaultFormClientService _companyDefaultFormClientService;
        public Action CurrencyChanged;
        private IConveyLinkedDocumentsContainer _inTrayContainer;
        /// <summary>
        /// Caches the account of the cash-payments default-account setting. It stays null, and is
        /// looked up again, while the setting has no account.
        /// </summary>
        private int? _bankAccountCashPaymentsLinkedAccountId;
        private UIAccount _defaultElectronicAccount;
        /// <summary>
        /// Cached result of IsCalledFrom; it remains Unknown when no known calling form is
        /// detected.
        /// </summary>
        private CallingForm _isCalledFrom;
        private UIAccount _defaultCardAccount;
        /// <summary>
        /// Expense account of the previously selected supplier, used by SetDefaultsOnCardSelection
        /// to find lines still on that account.
        /// </summary>
        private int? _lastExpenseAccountId;
        /// <summary>
        /// Event id shown before the record has one: the next number, a custom number or the next
        /// reversal number.
        /// </summary>
        private string _lastEventIdRead;
        /// <summary>
        /// Callback set through SetThumbnailNotifier and invoked after the in-tray document or its
        /// image changes.
        /// </summary>
        private Action _fnNotify;

        public SpendMoneyController()
        {
            // Paired with the removal in OnViewClosing.
            UIContext.InTrayNotificationSubscribers.Add(this);
            this.TrackPropertyChanges = true;
            this.PreFillFieldIndicatorState = new PreFillFieldIndicatorState();
            this._smartBillsHelper = new SmartBillsHelper();
            this._taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        /// <summary>
        /// Created from the context on first use and reused afterwards.
        /// </summary>
        private ICashPaymentEventTemplateService CashPaymentEventTemplateService =>
            _cashPaymentEventTemplateService ?? (_cashPaymentEventTemplateService = Context.CreateService<ICashPaymentEventTemplateService>());

        /// <summary>
        /// Returns true when the view was opened to record a transaction from a recurring schedule
        /// </summary>
        public bool IsInRecurringMode { get; set; }

        /// <summary>
        /// Returns true when the view was opened to edit a recurring template
        /// </summary>
        public bool IsInEditTemplateMode { get; set; }

        /// <summary>
        /// The schedule passed as a parameter when the view was opened to edit a template
        /// </summary>
        public IScheduleList EditTemplateSource { get; private set; }

        /// <summary>
        /// Stored per session under the spend-money key through the shared helper, so a new record
        /// starts with the tax-inclusive choice of the last one saved.
        /// </summary>
        public bool LastUsedTaxInclusive
        {
            get => EventTaxInclusiveSessionHelper.GetStoredTaxInclusiveValue(SessionStore, StoreKeys.EventSpendMoneyTaxInclusive, TaxInclusiveFormType.SpendMoney);
            set => EventTaxInclusiveSessionHelper.SetStoredTaxInclusiveValue(SessionStore, StoreKeys.EventSpendMoneyTaxInclusive, TaxInclusiveFormType.SpendMoney, value);
        }
        public DateTime? LastUsedDateOccurred
        {
            get => SessionStore.GetDateTime(StoreKeys.EventSpendMoneyDate);
            // Setting null removes the key, so the getter returns null and InitializeDateOccurred
            // falls back to today's date for the client.
            set
            {
                if (value == null)
                {
                    SessionStore.ClearKey(StoreKeys.EventSpendMoneyDate);
                    return;
                }
                SessionStore.SetDateTime(StoreKeys.EventSpendMoneyDate, value.Value);
            }
        }
        /// <summary>
        /// Written after each save and cleared on each initialisation; a null value removes the key
        /// rather than storing it.
        /// </summary>
        public int? LastUsedAccountId
        {
            get => SessionStore.GetInt(StoreKeys.EventSpendMoneyAccountID);
            set
            {
                if (value == null)
                {
                    SessionStore.ClearKey(StoreKeys.EventSpendMoneyAccountID);
                    return;
                }
                SessionStore.SetInt(StoreKeys.EventSpendMoneyAccountID, value.Value);
            }
        }
        /// <summary>
        /// OnAfterDataRecordCreated reads this to reuse the previous currency on a new record. Null
        /// removes the key, which OnAfterInitializedController does on every open.
        /// </summary>
        public UICurrencyInfo LastUsedCurrencyInfo
        {
            get => SessionStore.Get<UICurrencyInfo>(StoreKeys.EventSpendMoneyCurrencyInfo);
            set
            {
                if (value == null)
                {
                    SessionStore.ClearKey(StoreKeys.EventSpendMoneyCurrencyInfo);
                    return;
                }
                SessionStore.SetObject(StoreKeys.EventSpendMoneyCurrencyInfo, value);
            }
        }
        public bool LastUsedChequeAlreadyPrinted
        {
            get
            {
                if (_lastUsedChequeAlreadyPrinted == null)
                {
                    _lastUsedChequeAlreadyPrinted = UserPreferences.DefaultChequeAlreadyPrinted;
                }
                return _lastUsedChequeAlreadyPrinted.Value;
            }
            set => _lastUsedChequeAlreadyPrinted = value;
        }
        /// <summary>
        /// Defaults to UIDocumentAction.None when the session has no value; it is only written
        /// after a new record is saved.
        /// </summary>
        public UIDocumentAction LastUsedRemittanceStatus
        {
            get => SessionStore.Get<UIDocumentAction>(StoreKeys.EventSpendMoneyRemittanceStatus, UIDocumentAction.None);
            set => SessionStore.SetObject(StoreKeys.EventSpendMoneyRemittanceStatus, value);
        }

        /// <summary>
        /// Persisted through the company default form service. GetPrintChequeTemplateDefinition
        /// uses it to pick the cheque layout.
        /// </summary>
        public string LastUsedForm
        {
            get => CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(CompanyDefaultFormType.SpendMoney);
            set => CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(CompanyDefaultFormType.SpendMoney, value);
        }

        /// <summary>
        /// Created lazily from the context unless a caller injects another service through the
        /// setter.
        /// </summary>
        public ICompanyDefaultFormClientService CompanyDefaultFormClientService
        {
            get => _companyDefaultFormClientService ?? (_companyDefaultFormClientService = new CompanyDefaultFormClientService(Context));
            set => _companyDefaultFormClientService = value;
        }

        public string GetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            return CompanyDefaultFormClientService.GetStoredLastUsedFormsValue(formType, formName);
        }

        public void SetStoredLastUsedFormsValue(CompanyDefaultFormType formType, string formName)
        {
            CompanyDefaultFormClientService.SetStoredLastUsedFormsValue(formType, formName);
        }

        /// <summary>
        /// Raises CurrencyChanged only when the changed property is ForeignCurrencyId. The property
        /// name is taken from an expression, so the comparison follows a rename of the property.
        /// </summary>
        protected override void OnUIModelPropertyChanged(UIPropertyChangedEventArgs e)
        {
            base.OnUIModelPropertyChanged(e);

            if (e.PropertyName == ((Expression<Func<int?>>)(() => this.DataRecord.ForeignCurrencyId)).GetName<int?>())
            {
                CurrencyChanged?.Invoke();
            }
        }

        /// <summary>
        /// After a delete, every linked document that carries an inTrayId relationship is unlinked
        /// by its in-tray id. All listeners are then told to drop their links.
        /// </summary>
        protected override void OnAfterDeleteItem()
        {
            IDocument[] linkedDocuments = _inTrayContainer?.LinkedDocuments;
            IEnumerable<IDocument> linkedDocumentsForInTray = linkedDocuments?.Where(d => d.Relationships.Any((AttachmentRelationship r) => r.Key == "inTrayId"));

            if (linkedDocumentsForInTray == null)
            {
                return;
            }

            foreach (IDocument inTrayDoc in linkedDocumentsForInTray)
            {
                ILinkedDocument linkedDoc = GetLinkedDocument(inTrayDoc);
                // The link's DocumentId is replaced by the in-tray id from the relationship, so
                // the unlink targets the in-tray document. Guid.Parse throws if that value is not
                // a GUID.
                var uid = Guid.Parse(linkedDoc.Document.Relationships.First(r => r.Key == "inTrayId").Value);
                linkedDoc.DocumentId = uid;
                DoUnlink(linkedDoc);
            }

            UIContext.FireInTrayNotification(InTrayNotificationType.UnlinkAllRequest, null);
        }

        /// <summary>
        /// Resets all mode flags and the session account and currency before choosing a mode, so
        /// state from a previous open does not carry over.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            LastUsedAccountId = null;
            LastUsedCurrencyInfo = null;
            MustExitOnSave = false;

            IsInRecurringMode = false;
            _recurringSource = null;
            IsInEditTemplateMode = false;

            // Chosen by parameter count: none opens an existing or plain new record, one is an
            // in-tray document to link, and two or more go to HandleSchedule. A bank statement
            // line with its account also has two parameters; HandleSchedule then returns at once
            // because the first one is not a schedule list.
            switch (EntInfo.Parameters?.Length)
            {
                case null:
                case 0:
                    HandleExistingLink();
                    break;
                case 1:
                    HandleNewLink();
                    break;
                default:
                    HandleSchedule();
                    break;
            }
        }

        private void HandleExistingLink()
        {
            // A missing Id becomes 0, and only positive ids load the container.
            int id = Convert.ToInt32(EntInfo.Id ?? 0);
            if (id > 0)
            {
                Context.GetContainerObjectById(id);
            }

            // A placeholder document holding only the id is shown with a spinner image until the
            // background load supplies the real thumbnail.
            _inTrayContainer = GetLinkedDocumentConveyingContainer();
            if (_inTrayContainer?.LinkedDocument == null)
            {
                return;
            }

            IDocument doc = ARLive.Dynamic.ARLiveDynamicType<IDocument>.NewInstance();
            doc.DocumentId = _inTrayContainer.LinkedDocument.DocumentId.ToString();

            InTrayDocument = new UIDocument(doc) { SourceImage = Resources.Resources.Spinner_WhiteBackground };

            LoadInTrayDocumentThumbnailInBackground(_inTrayContainer);
        }

        /// <summary>
        /// The thumbnail URI comes from the linked document, or failing that from the document
        /// metadata. Any error is logged and yields null, and the continuation then leaves the
        /// spinner in place. Otherwise the continuation sets the image and calls the notifier on
        /// the captured scheduler.
        /// </summary>
        private void LoadInTrayDocumentThumbnailInBackground(IConveyLinkedDocumentsContainer container)
        {
            Task
                .Factory.StartNew(() =>
                {
                    try
                    {
                        string thumbnailUri =
                            container.LinkedDocument?.Document?.ThumbnailUri ??
                            Context.GetDocumentMetadata(InTrayDocument.DocumentId)?.ThumbnailUri;

                        if (thumbnailUri == null)
                        {
                            return null;
                        }

                        // The helper returns a dictionary keyed by URI, so the same URI picks out
                        // the single image.
                        return _smartBillsHelper.GetImageThumbnails(new List<string>() {thumbnailUri})[thumbnailUri];
                    }
                    catch (Exception ex)
                    {
                        Logger.InformationException(ex);
                        return null;
                    }
                })
                .ContinueWith(
                    t =>
                    {
                        Image image = t.Result;
                        if (image == null)
                        {
                            return;
                        }
                        InTrayDocument.SourceImage = image;
                        _fnNotify?.Invoke();
                    },
                    _taskScheduler);
        }

        /// <summary>
        /// Returns an empty container with no linked documents when Id is null, zero or not
        /// convertible to an int. Otherwise it asks the context for the links of the saved
        /// spend-money container.
        /// </summary>
        public IConveyLinkedDocumentsContainer GetLinkedDocumentConveyingContainer()
        {
            if (EntInfo.Id == null)
            {
                return NewLinkedDocumentsContainer();
            }

            int id;
            try
            {
                id = Convert.ToInt32(EntInfo.Id);

                if (id == 0)
                {
                    return NewLinkedDocumentsContainer();
                }
            }
            catch (Exception)
            {
                return NewLinkedDocumentsContainer();
            }

            return Context.GetLinkedDocuments(Context.GetSpendMoneyContainerById(id));
        }

        /// <summary>
        /// Links the document passed in, then builds the container. The first link becomes the
        /// primary document and is shown directly. A further link is kept as LastLinkedDocument
        /// while the existing primary is shown with a spinner until its thumbnail loads.
        /// DidLinkDocument lets UnlinkDocument undo this link.
        /// </summary>
        private void HandleNewLink()
        {
            UIDocument uiDoc = EntInfo.GetParameter<UIDocument>(0);
            if (uiDoc == null)
            {
                return;
            }
            ILinkedDocument toLink = GetLinkedDocument(uiDoc.Source);
            Context.LinkDocument(toLink);

            _inTrayContainer = GetLinkedDocumentConveyingContainer();
            if (_inTrayContainer.LinkedDocument == null)
            {
                _inTrayContainer.LinkedDocument = toLink;
                _inTrayContainer.LinkedDocuments = new[] { toLink.Document };
                InTrayDocument = uiDoc;
            }
            else
            {
                _inTrayContainer.LastLinkedDocument = toLink;
                InTrayDocument = new UIDocument(_inTrayContainer.LinkedDocument.Document) { SourceImage = Resources.Resources.Spinner_WhiteBackground };
                LoadInTrayDocumentThumbnailInBackground(_inTrayContainer);
            }
            _inTrayContainer.DidLinkDocument = true;

            // Announces the link with the document count and a SpendMoneyUID relationship set to
            // this record's Uid; ReceiveInTrayNotification in other subscribers filters on that
            // value.
            UIContext.FireInTrayNotification(
                InTrayNotificationType.LinkRequest, 
                new InTrayNotification { Count = _inTrayContainer.LinkedDocuments.Length, Relationship = new AttachmentRelationship { Key = "SpendMoneyUID", Value = DataRecord?.Uid?.ToString() } });
        }

        private void HandleSchedule()
        {
            // Parameters[0] must be a cash-payment schedule and Parameters[1] an action; any other
            // combination leaves the controller in plain mode.
            var listForm = EntInfo.Parameters[0] as IScheduleList;
            if (listForm == null)
            {
                return;
            }
            if (listForm.TemplateType != TemplateType.CashPayment || !(EntInfo.Parameters[1] is SpendMoneyActionParameter))
            {
                return;
            }
            switch ((SpendMoneyActionParameter)EntInfo.Parameters[1])
            {
                // Recording from a schedule: GetNewItem later loads the container by the
                // schedule's ActionId, and the form closes after saving.
                case SpendMoneyActionParameter.RecurTransaction:
                    _recurringSource = listForm;

                    IsInRecurringMode = true;
                    MustExitOnSave = true;
                    break;
                // Editing a template: GetDataObject loads the container by _actionId, and the form
                // closes after saving.
                case SpendMoneyActionParameter.EditTemplate:
                    _actionId = listForm.ActionId;
                    EditTemplateSource = listForm;

                    IsInEditTemplateMode = true;
                    MustExitOnSave = true;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Negates both amounts, so a paid amount of 250 becomes -250. The event id is cleared so
        /// that the next reversal number is shown in its place, and the memo names the reversed
        /// record's id and its short date.
        /// </summary>
        protected override void OnAfterLoadReversal(UICashPaymentEvent original)
        {
            DataRecord.PaidAmount = original.PaidAmount * -1;
            DataRecord.PaidAmountForeign = original.PaidAmountForeign * -1;
            DataRecord.EventId = null;
            _lastEventIdRead = GetNextReversalEventId();
            DataRecord.Memo = string.Format(Resources.Languages.Transaction_ReversalMemoText, original.EventId, original.DateOccurred.GetFormattedDateShort(Context.Culture));
            DataRecord.IsTaxInclusive = original.IsTaxInclusive;
            DataRecord.RemittanceStatus = original.RemittanceStatus;
        }

        /// <summary>
        /// Applies defaults to a new record in layers, each later layer overriding the earlier
        /// ones. The helper-object path ends early. Otherwise the order is date, account and
        /// currency, tax and remittance choices, the event id, then defaults specific to the
        /// launcher.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UICashPaymentEvent dataRecord)
        {
            InitializeLocalizedTaxLabel(dataRecord);

            ISpendMoneyContainer container = Context.GetContainerObject();
            _lastEventIdRead = null;

            // A bank register helper object supplies its own values, so none of the other defaults
            // below are applied.
            if (!PrintPreviewRunning && EntInfo.Parameters?[0] is UISpendMoneyHelperObject)
            {
                LoadPaymentEventRecordFromHelperObject();
                return;
            }

            dataRecord.CreatedByScreen = UIViewType.SpendMoney;

            InitializeDateOccurred(dataRecord);

            if (!IsInEditTemplateMode)
            {
                dataRecord.Account = this.GetAccountByID(container.AccountId);
                SetupUIModel(dataRecord.Account);

                // The last currency is reused only outside recurring mode. For a foreign-currency
                // account it is reused only when the record already has that same currency.
                if (!IsInRecurringMode && dataRecord.Account != null && LastUsedCurrencyInfo != null)
                {
                    if (!dataRecord.Account.IsForeignCurrency || dataRecord.ForeignCurrencyId == LastUsedCurrencyInfo.CurrencyId)
                    {
                        dataRecord.SetCurrency(LastUsedCurrencyInfo.CurrencyId, LastUsedCurrencyInfo.CurrencyCode, LastUsedCurrencyInfo.ExchangeRate);
                    }
                }
            }

            if (dataRecord.Account != null && container.AccountBalance != null)
            {
                dataRecord.InjectAccountBalance(container.AccountBalance);
            }

            // In recurring mode the tax and remittance choices come from the template instead.
            if (!IsInRecurringMode)
            {
                dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
                dataRecord.RemittanceStatus = LastUsedRemittanceStatus;
            }

            dataRecord.ChequeAlreadyPrinted = LastUsedChequeAlreadyPrinted;

            bool setEventId = false;

            // With a recurring source whose container uses a custom number, the custom number
            // becomes the event id and is not cleared below.
            if (MustExitOnSave || IsInRecurringMode)
            {
                if (_recurringSource != null && container.UseCustomNumber)
                {
                    dataRecord.EventId = container.CustomNumber;
                    _lastEventIdRead = container.CustomNumber;
                    setEventId = true;
                }
            }

            // In recurring mode _lastEventIdRead already holds the custom number when GetNewItem
            // found one; the id is kept only when _useCustomNumber is true.
            if (IsInRecurringMode && _recurringSource != null)
            {
                dataRecord.EventId = _lastEventIdRead;
                setEventId = _useCustomNumber;
            }

            // Otherwise the record gets no id and the next number is read from the container, so
            // EventIdRead shows it until the save assigns one.
            if (!setEventId && !PrintPreviewRunning)
            {
                dataRecord.EventId = null;
                _lastEventIdRead = container.NextEventId;
            }

            if (EntInfo.Parameters != null)
            {
                // Two or more parameters with a statement or feed line first mean the form was
                // opened to match a bank line. Three parameters with a view type first mean
                // payroll.
                if (EntInfo.Parameters.Length >= 2) 
                {
                    if (EntInfo.Parameters[0] is UIBankStatementLine)
                    {
                        SetBankStatementLineDefaults(dataRecord);
                    }
                    if (EntInfo.Parameters[0] is UIBankFeedStatementLine)
                    {
                        SetBankFeedStatementLineDefaults(dataRecord);
                    }
                }

                if (EntInfo.Parameters.Length == 3)
                {
                    if (EntInfo.Parameters[0] is UIViewType)
                    {
                        SetProcessPayrollPayEmployeeDefaults(dataRecord);
                    }
                }
            }

            // Fills the statement text after all other defaults so that it can use the card and
            // event id already set.
            if (IsInRecurringMode)
            {
                UpdateStatementText();
            }
        }

        /// <summary>
        /// Only the Australian and New Zealand regions have statement text; other regions leave the
        /// record unchanged.
        /// </summary>
        public void UpdateStatementText()
        {
            switch (ComplianceRegion)
            {
                case ComplianceRegion.Australia:
                    UpdateStatementTextAu();
                    break;
                case ComplianceRegion.NewZealand:
                    UpdateStatementTextNz();
                    break;
            }
        }

        /// <summary>
        /// Existing statement text is kept; only an empty one is generated.
        /// </summary>
        private void UpdateStatementTextAu()
        {
            if (!string.IsNullOrEmpty(DataRecord.StatementText))
            {
                return;
            }

            SetStatementTextAu();
        }

        /// <summary>
        /// Uses the card's first banking detail when present. If that leaves the text empty, the
        /// auto statement text is followed by the event id or predicted id in upper case, so "ab12"
        /// gives the prefix then "AB12". With no id, only the prefix and a space remain.
        /// </summary>
        private void SetStatementTextAu()
        {
            if (DataRecord.BusinessObject.CardId != null && DataRecord.CardExtras != null)
            {
                IBankingDetailsSummary details = DataRecord.CardExtras.BankingDetails;
                if (details != null)
                {
                    DataRecord.StatementText = details.Detail1;
                }
            }

            if (!string.IsNullOrEmpty(DataRecord.StatementText))
            {
                return;
            }

            string eventId = DataRecord.BusinessObject.EventId ?? _lastEventIdRead;
            DataRecord.StatementText = Resources.Languages.SpendMoney_AutoStatementText + " " + (eventId == null ? "" : eventId.ToUpper());
        }

        /// <summary>
        /// If any of particulars, code or reference has a value, all three are left as they are.
        /// </summary>
        private void UpdateStatementTextNz()
        {
            if (!string.IsNullOrEmpty(DataRecord.ParticularsNZ) || !string.IsNullOrEmpty(DataRecord.CodeNZ) || !string.IsNullOrEmpty(DataRecord.ReferenceNZ))
            {
                return;
            }

            SetStatementTextNz();
        }

        /// <summary>
        /// Copies the three banking details of a selected card into particulars, code and
        /// reference. Without a card, its extras or its banking details, nothing changes.
        /// </summary>
        private void SetStatementTextNz()
        {
            if (DataRecord.BusinessObject.CardId == null || DataRecord.CardExtras == null)
            {
                return;
            }

            IBankingDetailsSummary details = DataRecord.CardExtras.BankingDetails;
            if (details == null)
            {
                return;
            }

            DataRecord.ParticularsNZ = details.Detail1;
            DataRecord.CodeNZ = details.Detail2;
            DataRecord.ReferenceNZ = details.Detail3;
        }

        /// <summary>
        /// For a saved record the shown id is its own event id. In template edit mode the date is
        /// reset to the last-used date or to today.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UICashPaymentEvent dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            ISpendMoneyContainer container = Context.GetContainerObject();
            _lastEventIdRead = dataRecord.EventId;

            if (dataRecord.Account != null && container.AccountBalance != null)
            {
                dataRecord.InjectAccountBalance(container.AccountBalance);
            }

            dataRecord.IsInEditTemplateMode = IsInEditTemplateMode;

            if (IsInEditTemplateMode)
            {
                InitializeDateOccurred(dataRecord);
            }

            InitializeLocalizedTaxLabel(dataRecord);
        }

        private void InitializeLocalizedTaxLabel(UICashPaymentEvent dataRecord)
        {
            // New Zealand uses its own tax label; every other region gets the Australian one.
            dataRecord.LocalizedTaxLabel = ComplianceRegion == ComplianceRegion.NewZealand
                ? Resources.Languages.RecordJournal_Tax_NZ
                : Resources.Languages.RecordJournal_Tax_AU;
        }

        /// <summary>
        /// In template edit mode saving is always required, whatever the dirty state reports.
        /// </summary>
        public override bool RequireSaveChanges()
        {
            return IsInEditTemplateMode || base.RequireSaveChanges();
        }

        private void InitializeDateOccurred(UICashPaymentEvent dataRecord)
        {
            dataRecord.DateOccurred = LastUsedDateOccurred ?? DateUtility.TodayForClient();
        }

        /// <summary>
        /// Takes the withdrawal, date, description and reference from the statement line and marks
        /// the cheque as already printed. The account in Parameters[1] replaces the default one
        /// when it is a UIAccount. For the default electronic account in Australia, the statement
        /// text is formatted with the event id or the predicted id.
        /// </summary>
        private void SetBankStatementLineDefaults(UICashPaymentEvent dataRecord)
        {
            var statementLine = (UIBankStatementLine)EntInfo.Parameters[0];
            if (statementLine.Withdrawal != null)
            {
                dataRecord.PaidAmount = statementLine.Withdrawal.Value;
            }

            dataRecord.DateOccurred = statementLine.Date;

            if (statementLine.Description != null)
            {
                dataRecord.Memo = statementLine.Description;
            }
            if (statementLine.Reference != null)
            {
                dataRecord.EventId = statementLine.Reference;
            }

            dataRecord.ChequeAlreadyPrinted = true;

            if (!(EntInfo.Parameters[1] is UIAccount))
            {
                return;
            }

            if ((UIAccount)EntInfo.Parameters[1] == null)
            {
                return;
            }

            dataRecord.Account = (UIAccount)EntInfo.Parameters[1];

            if ((UIAccount)EntInfo.Parameters[1] == DefaultElectronicAccount
                && ComplianceRegion == ComplianceRegion.Australia)
            {
                dataRecord.StatementText = string.Format(Resources.Languages.SpendMoney_StatementText_Payment, dataRecord.BusinessObject.EventId ?? _lastEventIdRead);
            }
        }

        /// <summary>
        /// Works like the statement-line defaults, except that the memo drops line breaks, the
        /// event id comes from the feed type and tax inclusive is forced on.
        /// </summary>
        private void SetBankFeedStatementLineDefaults(UICashPaymentEvent dataRecord)
        {
            var statementLine = (UIBankFeedStatementLine)EntInfo.Parameters[0];
            
            if (statementLine.Withdrawal != null)
            {
                dataRecord.PaidAmount = statementLine.Withdrawal.Value;
            }

            dataRecord.DateOccurred = statementLine.Date;

            if (statementLine.DescriptionDisplay != null)
            {
                dataRecord.Memo = statementLine.DescriptionDisplay.Replace(Environment.NewLine, "");
            }

            // Property-change notification is switched on only while the event id is set. For that
            // one assignment the validation scope is lowered to Warning and then restored to the
            // saved state, so the id change is validated at warning level.
            dataRecord.SuppressUIPropertyChanged = false;
            
            ObjectValidationState state = Context.Validation.ValidationStatus;
            Context.Validation.CreateValidationStatusScope(ObjectValidationState.Warning);
            // A cheque-type feed line (C) takes the cheque number parsed from the line; any other
            // type gets the electronic funds transfer abbreviation.
            dataRecord.EventId = statementLine.Type == BankFeedTransactionType.C ?
                statementLine.ExtractChequeNum() :
                Resources.Languages.ElectronicFundsTransferAbbreviation;
            Context.Validation.CreateValidationStatusScope(state);
            
            dataRecord.SuppressUIPropertyChanged = true;

            dataRecord.ChequeAlreadyPrinted = true;

            dataRecord.IsTaxInclusive = true;

            if (!(EntInfo.Parameters[1] is UIAccount))
            {
                return;
            }

            if ((UIAccount)EntInfo.Parameters[1] == null)
            {
                return;
            }

            dataRecord.Account = (UIAccount)EntInfo.Parameters[1];

            if ((UIAccount)EntInfo.Parameters[1] == DefaultElectronicAccount
                && ComplianceRegion == ComplianceRegion.Australia)
            {
                dataRecord.StatementText = string.Format(Resources.Languages.SpendMoney_StatementText_Payment, dataRecord.BusinessObject.EventId ?? _lastEventIdRead);
            }
        }

        /// <summary>
        /// Parameters[1] is the amount and Parameters[2] the date; both are unboxed, so they must
        /// be exactly a decimal and a DateTime. A single line is added for the amount, on the
        /// cash-payments linked account when that setting has an account.
        /// </summary>
        private void SetProcessPayrollPayEmployeeDefaults(UICashPaymentEvent dataRecord)
        {
            if (EntInfo.Parameters[1] != null)
            {
                dataRecord.PaidAmount = (decimal)EntInfo.Parameters[1];
            }

            if (EntInfo.Parameters[2] != null)
            {
                dataRecord.DateOccurred = (DateTime)EntInfo.Parameters[2];
            }

            // The memo is a fixed English string followed by the date in the current culture's
            // short format.
            dataRecord.Memo = "Cash Paycheque Reimbursement " + dataRecord.DateOccurred.ToShortDateString();
            dataRecord.ChequeAlreadyPrinted = true;

            var line = new UICashPaymentEventLine(ObjectService.GetNewLine(), true);
            line.SetContext(Context);
            line.SetValidator(ObjectService);
            line.InjectParentUIEvent(DataRecord);

            DataRecord.Lines.Add(line);

            DataRecord.IsTaxInclusive = true;

            if (IsBankAccountCashPaymentsLinkedAccountSet())
            {
                line.Account = GetAccount(GetBankAccountCashPaymentsLinkedAccountId());
            }

            if (EntInfo.Parameters[1] != null)
            {
                line.Amount = (decimal) EntInfo.Parameters[1];
            }
        }

        /// <summary>
        /// True only when the setting exists and carries an account id. Callers check this before
        /// calling GetBankAccountCashPaymentsLinkedAccountId, whose First call throws when no such
        /// setting exists.
        /// </summary>
        public bool IsBankAccountCashPaymentsLinkedAccountSet()
        {
            var setting = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.BankAccountCashPaymentsLinkedAccount);

            if (setting == null)
            {
                return false;
            }

            return setting.AccountId != null;
        }

        /// <summary>
        /// Returns -1 when the setting has no account id; a found id is cached for the controller's
        /// lifetime.
        /// </summary>
        public int GetBankAccountCashPaymentsLinkedAccountId()
        {
            if (_bankAccountCashPaymentsLinkedAccountId == null)
            {
                _bankAccountCashPaymentsLinkedAccountId =
                    Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.BankAccountCashPaymentsLinkedAccount)
                        .AccountId;
            }

            return _bankAccountCashPaymentsLinkedAccountId.GetValueOrDefault(-1);
        }

        /// <summary>
        /// The lookup controller is disposed after one search; a null controller gives null.
        /// </summary>
        private UIAccount GetAccount(int id)
        {
            using (AccountLookupController controller = this.ConstructController<AccountLookupController>())
            {
                return controller?.GetDefaultAccount(account => account.Id == id);
            }
        }

        /// <summary>
        /// Builds the record from a bank register helper object. The next number is read into
        /// _lastEventIdRead before the helper's own event id is applied, so the predicted id is
        /// still available if the helper's id is empty. A line is added only when LineAccountId is
        /// positive, and card defaults are applied only when CardId is positive.
        /// </summary>
        private void LoadPaymentEventRecordFromHelperObject()
        {
            ISpendMoneyContainer container = Context.GetContainerObject();
            var helperObject = (UISpendMoneyHelperObject)EntInfo.Parameters[0];

            DataRecord.Account = this.GetAccountByID(container.AccountId);
            SetupUIModel(DataRecord.Account);
            DataRecord.DateOccurred = helperObject.DateOccurred;
            DataRecord.Category = helperObject.Category;
            DataRecord.ChequeAlreadyPrinted = UserPreferences.DefaultChequeAlreadyPrinted;

            if (helperObject.Card != null)
            {
                // Address index 1 of the helper's card is used as the pay address.
                DataRecord.Address = ((UICard)helperObject.Card.GetUIEntityFromLookup()).GetCardFullAddressByIndex(1);
            }

            DataRecord.EventId = null;
            _lastEventIdRead = container.NextEventId;

            DataRecord.EventId = helperObject.EventId;
            DataRecord.Card = helperObject.Card;
            if (helperObject.Memo != null)
            {
                DataRecord.Memo = helperObject.Memo;
            }

            DataRecord.PaidAmount = helperObject.EventAmount;

            if (helperObject.LineAccountId > 0)
            {
                var line2 = new List<ICashPaymentEventLineBase> {container.NewEventLine};
                line2[0].AccountId = helperObject.LineAccountId;
                line2[0].JobId = helperObject.JobId;
                var baseUIEvent = new UICashPaymentEventLine(line2[0]);
                baseUIEvent.SetContext(Context);
                baseUIEvent.SetValidator(ObjectService);
                baseUIEvent.InjectParentUIEvent(DataRecord);

                DataRecord.Lines.Add(baseUIEvent);

                DataRecord.IsTaxInclusive = true;
                baseUIEvent.TaxCode = helperObject.TaxCode;
                baseUIEvent.Amount = helperObject.EventAmount;
            }

            if (helperObject.CardId > 0)
            {
                SetDefaultsOnCardSelection(true);
            }
        }

        /// <summary>
        /// Caches the account only once one is found. While the setting has no account it returns
        /// null and checks again on the next read.
        /// </summary>
        public UIAccount DefaultElectronicAccount
        {
            get
            {
                if (_defaultElectronicAccount != null)
                {
                    return _defaultElectronicAccount;
                }

                IUIDefaultAccount setting = Context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.ElectronicAccount);

                if (setting?.AccountId == null)
                {
                    return null;
                }
                _defaultElectronicAccount = ((UIDefaultAccount)setting).Account;
                return _defaultElectronicAccount;
            }
        }

        /// <summary>
        /// Not cached, so it follows changes to the default-account settings.
        /// </summary>
        public int? DefaultElectronicAccountId
        {
            get
            {
                return Context.DefaultAccounts.FirstOrDefault(x => x.SettingType == DefaultAccountSettingType.ElectronicAccount)?.AccountId;
            }
        }

        public string GetDefaultElectronicAccountName()
        {
            UIAccountLookup account = GetElectronicAccount();
            return account == null ? string.Empty : account.AccountName;
        }

        public string GetDefaultElectronicAccountDisplayText()
        {
            UIAccountLookup account = GetElectronicAccount();
            return account == null ? string.Empty : account.DisplayAccountText;
        }

        /// <summary>
        /// Returns null when no setting or account is configured, or when the context has no lookup
        /// for the id.
        /// </summary>
        private UIAccountLookup GetElectronicAccount()
        {
            IUIDefaultAccount x = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.ElectronicAccount);
            if (x?.AccountId == null)
            {
                return null;
            }

            int accountId = x.AccountId.Value;

            if (Context.TryGetLookupObject(accountId, out IAccountLookup account))
            {
                return new UIAccountLookup(account);
            }

            return null;
        }

        /// <summary>
        /// Lists every UIDocumentAction value with its text localised for the product profile.
        /// </summary>
        public List<KeyValuePair<UIDocumentAction, string>> GetRemittanceMethodTypeList()
        {
            return Enum.GetValues(typeof(UIDocumentAction))
                .Cast<UIDocumentAction>()
                .Select(aDeliveryType => new KeyValuePair<UIDocumentAction, string>(aDeliveryType, aDeliveryType.GetLocalisedText(ProductProfile)))
                .ToList();
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();

            if (WasLoadedFromInTray)
            {
                // NOTE: This must be done before clearing the state in ClearDataForRebinding
                SetLastEnteredValuesFromInTray();
            }

            ClearDataForRebinding();
        }

        /// <summary>
        /// Stores this record's choices as last-used values for the next new record. The date and
        /// remittance status are stored, and the record is reset, only when inserting.
        /// </summary>
        private void ClearDataForRebinding()
        {
            _updateTemplateOnSave = false;
            LastUsedTaxInclusive = DataRecord.IsTaxInclusive;
            LastUsedChequeAlreadyPrinted = DataRecord.ChequeAlreadyPrinted;
            if (DataRecord.Account != null)
            {
                LastUsedAccountId = DataRecord.Account.Id;
            }
            // Only a foreign currency is remembered, with an exchange rate of 1 when the record
            // has none; a local-currency record clears the stored currency.
            LastUsedCurrencyInfo = DataRecord.ForeignCurrencyId == null
                    ? null
                    : new UICurrencyInfo((int)DataRecord.ForeignCurrencyId, DataRecord.ForeignCurrencyCode, DataRecord.CurrencyExchangeRate ?? 1);
            if (EntInfo.Mode != EditMode.Insert)
            {
                return;
            }
            LastUsedDateOccurred = DataRecord.DateOccurred.Date;
            LastUsedRemittanceStatus = DataRecord.RemittanceStatus;

            ResetData();
        }

        /// <summary>
        /// Picks the container to start a new record from: the recurring template's container, the
        /// record just saved while a print preview runs, a new container for a given account or
        /// helper object, or a default new one. The container's business rules are converted to UI
        /// rules for the event and its lines before the event is returned. With no container it
        /// returns null.
        /// </summary>
        public override ICashPaymentEvent GetNewItem()
        {
            ISpendMoneyContainer spendMoneyContainer;

            if (IsInRecurringMode)
            {
                spendMoneyContainer = Context.GetContainerObjectByActionId(_recurringSource.ActionId);

                if (spendMoneyContainer != null)
                {
                    // Recurring mode also takes the custom number, which OnAfterDataRecordCreated
                    // uses, and the update-template flag, which the save sends back.
                    SetCurrencyExchangeRateIfRequired(spendMoneyContainer.CashPaymentEvent);
                    _useCustomNumber = spendMoneyContainer.UseCustomNumber;
                    if (_useCustomNumber)
                    {
                        _lastEventIdRead = spendMoneyContainer.CustomNumber;
                    }

                    _updateTemplateOnSave = spendMoneyContainer.UpdateTemplateOnSave;
                }
            }
            else if (_lastCreatedId != null && PrintPreviewRunning)
            {
                // Used once: the id is cleared so that the next new item comes from a fresh
                // container.
                spendMoneyContainer = Context.GetContainerObject(Convert.ToInt32(_lastCreatedId));
                _lastCreatedId = null;
            }
            else
            {
                if (EntInfo.Parameters?[0] is UIAccount)
                {
                    var account = (UIAccount)EntInfo.Parameters[0];
                    spendMoneyContainer = Context.GetNewContainerObject(account.Id);
                }
                else if (EntInfo.Parameters?[0] is UISpendMoneyHelperObject)
                {
                    spendMoneyContainer = Context.GetNewContainerObjectBySpendMoneyHelper(((UISpendMoneyHelperObject)EntInfo.Parameters[0]).BusinessObject);
                }
                else
                {
                    spendMoneyContainer = Context.GetNewContainerObject();
                }
            }

            if (spendMoneyContainer != null)
            {
                Context.SetObjectRules(typeof(UICashPaymentEvent), UIRuleConversion.ConvertBusRulesToUIRules(typeof(UICashPaymentEvent), spendMoneyContainer.CashPaymentRules));
                Context.SetObjectRules(typeof(UICashPaymentEventLine), UIRuleConversion.ConvertBusRulesToUIRules(typeof(UICashPaymentEventLine), spendMoneyContainer.CashPaymentRules));
                return spendMoneyContainer.CashPaymentEvent;
            }

            return null;
        }

        /// <summary>
        /// A foreign-currency event gets the currency's manual exchange rate, or 1 when the
        /// currency is not in the lookups. A local-currency event is left alone.
        /// </summary>
        private void SetCurrencyExchangeRateIfRequired(ICashPaymentEvent cashPaymentEvent)
        {
            if (cashPaymentEvent.ForeignCurrencyId == null)
            {
                return;
            }

            ICurrencyLookup selected;
            cashPaymentEvent.CurrencyExchangeRate = Context.TryGetLookupObject(cashPaymentEvent.ForeignCurrencyId.Value, out selected)
                    ? selected.ManualExchangeRate
                    : 1;
        }

        /// <summary>
        /// Template edit mode loads by action id. Otherwise a null Id gives null, and a set Id
        /// loads either the reversal container or the saved one. A missing container or event
        /// throws DocumentNotAvailable rather than returning null.
        /// </summary>
        public override ICashPaymentEvent GetDataObject()
        {
            ISpendMoneyContainer spendMoneyContainer;

            if (IsInEditTemplateMode)
            {
                spendMoneyContainer = Context.GetContainerObjectByActionId(_actionId);
                if (spendMoneyContainer != null)
                {
                    SetCurrencyExchangeRateIfRequired(spendMoneyContainer.CashPaymentEvent);
                }
            }
            else
            {
                if (EntInfo.Id == null)
                {
                    return null;
                }

                spendMoneyContainer = InReversalMode ? Context.GetReversalContainerObject(Convert.ToInt32(EntInfo.Id)) : Context.GetContainerObjectById(Convert.ToInt32(EntInfo.Id));
            }

            if (spendMoneyContainer?.CashPaymentEvent == null)
            {
                throw new HuxleyUIException(UIExceptionCode.DocumentNotAvailable);
            }

            Context.SetObjectRules(typeof(UICashPaymentEvent), UIRuleConversion.ConvertBusRulesToUIRules(typeof(UICashPaymentEvent), spendMoneyContainer.CashPaymentRules));
            Context.SetObjectRules(typeof(UICashPaymentEventLine), UIRuleConversion.ConvertBusRulesToUIRules(typeof(UICashPaymentEventLine), spendMoneyContainer.CashPaymentRules));
            return spendMoneyContainer.CashPaymentEvent;
        }

        public ISpendMoneyContext Context => base.Context as ISpendMoneyContext;

        /// <summary>
        /// A bank feed line with an account means MatchTransactions, and a bank statement line with
        /// an account means GetStatement. When neither matches, the result stays Unknown and the
        /// parameters are inspected again on the next call.
        /// </summary>
        public bool IsCalledFrom(CallingForm formToCheck)
        {
            if (_isCalledFrom == CallingForm.Unknown)
            {
                _isCalledFrom = CallingForm.Unknown;

                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Length >= 2)
                    {
                        if ((EntInfo.Parameters[0] is UIBankFeedStatementLine) && (EntInfo.Parameters[1] is UIAccount))
                        {
                            _isCalledFrom = CallingForm.MatchTransactions;
                        }
                        else if ((EntInfo.Parameters[0] is UIBankStatementLine) && (EntInfo.Parameters[1] is UIAccount))
                        {
                            _isCalledFrom = CallingForm.GetStatement;
                        }
                    }
                }
            }

            return _isCalledFrom == formToCheck;
        }

        /// <summary>
        /// True only when the first parameter is the ProcessPayroll view type.
        /// </summary>
        public bool IsCalledFromProcessPayroll
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Any())
                    {
                        if (EntInfo.Parameters[0] is UIViewType)
                        {
                            if ((UIViewType)EntInfo.Parameters[0] == UIViewType.ProcessPayroll)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        public bool IsCalledFromBankRegister
        {
            get
            {
                if (EntInfo.Parameters != null)
                {
                    if (EntInfo.Parameters.Any())
                    {
                        if (EntInfo.Parameters[0] is UISpendMoneyHelperObject)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public bool MustExitOnSave { get; private set; }

        /// <summary>
        /// Returns true if the screen should close on successful record
        /// </summary>
        public bool CloseOnRecord
        {
            // The order sets precedence. A bank register helper or an in-tray document closes the
            // screen in any mode; after that, edits never close; new records close when launched
            // from statements, bank feeds or payroll. Editing a record with an in-tray document,
            // for example, returns true before the mode is checked.
            get
            {
                if (IsCalledFromBankRegister || InTrayDocument != null)
                {
                    return true;
                }
                if (EntInfo.Mode != EditMode.Insert)
                {
                    return false;
                }
                if (IsCalledFrom(CallingForm.GetStatement) || IsCalledFrom(CallingForm.MatchTransactions))
                {
                    return true;
                }
                return IsCalledFromProcessPayroll;
            }
        }

        /// <summary>
        /// Reports false without a loaded record; otherwise the container decides.
        /// </summary>
        public bool IsFinanciallyEditable
        {
            get
            {
                if (DataRecord == null)
                {
                    return false;
                }

                return Context.GetContainerObject().IsFinanciallyEditable;
            }
        }

        public bool IsJournalTransactionWithReconciledLine
        {
            get
            {
                if (DataRecord == null)
                {
                    return false;
                }

                return Context.GetContainerObject().IsJournalTransactionWithReconciledLine;
            }
        }

        public bool IsApprovedMatchTransaction
        {
            get
            {
                if (DataRecord == null)
                {
                    return false;
                }

                return Context.GetContainerObject().IsApprovedMatchTransaction;
            }
        }

        /// <summary>
        /// Template edit mode is always changeable. Otherwise it needs loaded company preferences
        /// and is true when the company disallows changes or the record is not financially
        /// editable.
        /// </summary>
        public bool TransactionsCantBeChanged
        {
            get
            {
                if (IsInEditTemplateMode)
                {
                    return false;
                }
                return CompanyPreferences != null && (!CompanyPreferences.ChangeableTransactions || !IsFinanciallyEditable);
            }
        }

        public bool UseCategoryTracking => CompanyPreferences != null && CompanyPreferences.TrackCategories;
        public bool WarnTransNoJobAssigned => CompanyPreferences != null && CompanyPreferences.WarnTransactionNoJobAssigned;

        public IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults();
        }

        public IUIValidationResult GetFirstValidationResults(string propertyName)
        {
            return DataRecord.FirstValidationResult(propertyName);
        }

        /// <summary>
        /// Converts the current event into a template and validates that template with the template
        /// service.
        /// </summary>
        public IEnumerable<IValidationResult> GetTemplateValidationResults()
        {
            ICashPaymentEventTemplate template = CashPaymentEventTemplateService.CreateTemplateFromEvent(DataRecord.BusinessObject);
            return CashPaymentEventTemplateService.Validate(template);
        }

        /// <summary>
        /// Only supplier cards with extra details have a default account. The cached account is
        /// replaced when the supplier's expense account id changes, for example from 10 to 20; a
        /// missing id gives null.
        /// </summary>
        public UIAccount DefaultCardAccount
        {
            get
            {
                if (DataRecord.Card == null || DataRecord.Card.Type != CardType.CardSupplier || DataRecord.CardExtras == null)
                {
                    return null;
                }

                int? accountId = DataRecord.CardExtras.ExpenseAccountId;

                if (_defaultCardAccount == null || _defaultCardAccount.Id != accountId)
                {
                    _defaultCardAccount = accountId.HasValue ? GetAccount(accountId.Value) : null;
                }

                return _defaultCardAccount;
            }
        }

        /// <summary>
        /// The IntWorkStreet entry is removed by equality on both key and text, which matches
        /// because the text is built the same way.
        /// </summary>
        public List<KeyValuePair<AddressNames, string>> GetAddressNamesList()
        {
            var addressNamesList = Enum.GetValues(typeof(AddressNames))
                                       .Cast<AddressNames>()
                                       .Select(
                                           addressName =>
                                               new KeyValuePair<AddressNames, string>(addressName, addressName.GetLocalisedText(ProductProfile))).ToList();

            addressNamesList.Remove(new KeyValuePair<AddressNames, string>(AddressNames.IntWorkStreet, AddressNames.IntWorkStreet.GetLocalisedText(ProductProfile)));

            return addressNamesList;
        }

        /// <summary>
        /// When the new supplier's expense account differs from the previous supplier's, every line
        /// still on the old account moves to the new one. With old 10 and new 20, lines on 10
        /// become 20 and others stay. The first selection only records the account. With setData
        /// true, the statement text is then filled from the card.
        /// </summary>
        public void SetDefaultsOnCardSelection(bool setData)
        {
            UICardLookup card = DataRecord.Card;

            if (card == null)
            {
                return;
            }

            if (card.Type == CardType.CardSupplier && DataRecord.CardExtras != null)
            {
                int? newExpenseAccountId = DataRecord.CardExtras.ExpenseAccountId;

                if (newExpenseAccountId != null && _lastExpenseAccountId != null && newExpenseAccountId != _lastExpenseAccountId)
                {
                    foreach (var line in DataRecord.Lines)
                    {
                        if (line.Account != null && line.Account.Id == _lastExpenseAccountId)
                        {
                            line.Account = GetAccount(newExpenseAccountId.Value);
                        }
                    }
                }

                _lastExpenseAccountId = newExpenseAccountId;
            }

            if (!setData)
            {
                return;
            }

            switch (ComplianceRegion)
            {
                case ComplianceRegion.Australia:
                    SetStatementTextAu();
                    break;
                case ComplianceRegion.NewZealand:
                    SetStatementTextNz();
                    break;
            }
        }

        /// <summary>
        /// Without a card, the address is cleared.
        /// </summary>
        public void SetPayAddress(int addressIndex)
        {
            if (DataRecord.Card == null)
            {
                DataRecord.Address = null;
                return;
            }
            DataRecord.Address = GetCardFullAddressByIndex(addressIndex);
        }

        /// <summary>
        /// Starts with the payee name. For an individual it is Name2 and Name separated by a space
        /// when Name2 is set, otherwise Name alone; for a company it is CompanyName. The address
        /// with the requested index follows on a new line, and with no address data the name alone
        /// is returned.
        /// </summary>
        private string GetCardFullAddressByIndex(int addressIndex)
        {
            StringBuilder address = new StringBuilder();
            UICardLookup card = DataRecord.Card;
            string pCardNamePays = card.IsIndividual ? string.IsNullOrEmpty(card.Name2) ? card.Name : card.Name2 + " " + card.Name : card.CompanyName;
            address.Append(pCardNamePays);

            if (DataRecord.CardAddress == null)
            {
                return address.ToString();
            }
            if (DataRecord.CardAddress.Addresses == null)
            {
                return address.ToString();
            }
            var line = DataRecord.CardAddress.Addresses.FirstOrDefault(a => a.AddressIndex == addressIndex);
            if (line == null)
            {
                return address.ToString();
            }

            address.AppendLine("");
            address.Append(AddressFormatter.ConvertIAddressToString(line));
            return address.ToString();
        }

        public ICashPaymentEvent CreateCashPaymentEventFromScheduleList(IScheduleList scheduleList)
        {
            ICashPaymentEventTemplate template = GetTemplateByActionId(scheduleList.ActionId);
            return CashPaymentEventTemplateService.CreateEventFromTemplate(template);
        }

        /// <summary>
        /// Throws DocumentNotAvailable when the action or its template cannot be found.
        /// </summary>
        private ICashPaymentEventTemplate GetTemplateByActionId(int actionId)
        {
            Action<IAggregateRoot> checkObj = o =>
            {
                if (o == null)
                {
                    throw new HuxleyUIException(UIExceptionCode.DocumentNotAvailable);
                }
            };

            ICreateFromTemplateAction action = Context.CreateService<ICreateFromTemplateActionService>().GetItemById(actionId);
            checkObj(action);

            ICashPaymentEventTemplate template = CashPaymentEventTemplateService.GetItemById(action.TemplateId);
            checkObj(template);

            return template;
        }

        /// <summary>
        /// Skipped for bank feed matching. The lead text is the supplier's extra memo when set,
        /// else the individual's full name, else the card name. A memo already typed is kept when
        /// there is no card name. Otherwise the memo is rebuilt from the lead text, the OCR invoice
        /// number and the comment, joined by spaces with empty parts dropped: "Supplier A" and
        /// "INV-7" give "Supplier A INV-7".
        /// </summary>
        public void UpdateMemo()
        {
            if (IsCalledFrom(CallingForm.MatchTransactions))
            {
                return;
            }

            string cardName =
                DataRecord.Card?.Type == CardType.CardSupplier && !string.IsNullOrEmpty(DataRecord.CardExtras?.Memo)
                    ? DataRecord.CardExtras.Memo
                    : DataRecord.Card?.IsIndividual == true
                        ? $"{DataRecord.Card.Name2} {DataRecord.Card.Name}".Trim()
                        : DataRecord.Card?.CardName;

            if (string.IsNullOrEmpty(cardName) && !string.IsNullOrEmpty(DataRecord.Memo))
            {
                return;
            }

            string[] parts = { cardName, InTrayDocument?.OcrData?.InvoiceNumber, InTrayDocument?.OcrData?.Comment };
            DataRecord.Memo = string.Join(" ", parts.Where(i => !string.IsNullOrEmpty(i)));
        }

        public TrackableMetrics.SavedFromInTrayTrackableModel LastAceptedValuesFromInTray { get; private set; }

        /// <summary>
        /// Records the saved values for telemetry. The business number is taken only for suppliers:
        /// the ABN with spaces removed in Australia, otherwise the tax id with spaces and hyphens
        /// removed, so "123-456 789" becomes "123456789". The tax-inclusive amount is the amount
        /// plus the effective tax, so 100 and 10 give 110.
        /// </summary>
        public void SetLastEnteredValuesFromInTray()
        {
            string businessNumber = null;
            if (DataRecord.Card != null && DataRecord.Card.Type == CardType.CardSupplier)
            {
                if (ComplianceRegion == ComplianceRegion.Australia)
                {
                    businessNumber = DataRecord.Card.Abn?.Replace(" ", string.Empty);
                }
                else
                {
                    businessNumber = DataRecord.Card.TaxIdNumber?.Replace(" ", string.Empty).Replace("-", string.Empty);
                }
            }

            // Formatted as a four-digit year, month and day separated by hyphens.
            var invoiceDate = DataRecord.DateOccurred.ToString("yyyy-MM-dd");

            LastAceptedValuesFromInTray = new TrackableMetrics.SavedFromInTrayTrackableModel
            {
                DocumentId = InTrayDocument.AttachmentId.Clone().ToString(),
                BusinessEventUid = DataRecord.Uid.ToString(),
                InTrayChannel = InTrayDocument.BusinessObject.Channel.Clone().ToString(),
                TxnType = TrackableMetrics.SavedFromInTrayTrackableModel.TransactionType.SpendMoney,
                BusinessNumber = businessNumber,
                SupplierInvoiceNumber = FindSupplierInvoiceNumber(),
                InvoiceDate = invoiceDate,
                InvoiceDueDate = null,
                TaxExclusiveAmount = DataRecord.Amount.Value,
                TaxAmount = DataRecord.BusinessObject.EffectiveTaxAmount.Value,
                TaxInclusiveAmount = DataRecord.Amount.Value + DataRecord.BusinessObject.EffectiveTaxAmount.Value
            };
        }

        /// <summary>
        /// An OCR number counts only when the memo ends with it. The bill number is checked second,
        /// so it wins when both match.
        /// </summary>
        private string FindSupplierInvoiceNumber()
        {
            string supplierInvoiceNumber = null;
            if (InTrayDocument.OcrData == null)
            {
                return supplierInvoiceNumber;
            }

            if (!string.IsNullOrWhiteSpace(InTrayDocument.OcrData.InvoiceNumber) && DataRecord.Memo.EndsWith(InTrayDocument.OcrData.InvoiceNumber))
            {
                supplierInvoiceNumber = InTrayDocument.OcrData.InvoiceNumber;
            }

            if (!string.IsNullOrWhiteSpace(InTrayDocument.OcrData.BillNumber) && DataRecord.Memo.EndsWith(InTrayDocument.OcrData.BillNumber))
            {
                supplierInvoiceNumber = InTrayDocument.OcrData.BillNumber;
            }

            return supplierInvoiceNumber;
        }

        /// <summary>
        /// Caches the predicted id, which stays null while there is no account. For a reversal it
        /// is the container's last reverse id. Otherwise it is the container's next number when the
        /// account is the container's own account, and the object service's next number for that
        /// account when it is not. A container without an account compares as 0.
        /// </summary>
        public string EventIdRead
        {
            get
            {
                if (_lastEventIdRead != null)
                {
                    return _lastEventIdRead;
                }

                if (DataRecord.Account == null)
                {
                    return _lastEventIdRead;
                }

                if (InReversalMode)
                {
                    _lastEventIdRead = GetNextReversalEventId();
                }
                else
                {
                    _lastEventIdRead = DataRecord.Account.Id == Context.GetContainerObject().AccountId.GetValueOrDefault()
                        ? Context.GetContainerObject().NextEventId
                        : ObjectService.GetNextEventId(DataRecord.Account.Id);
                }

                return _lastEventIdRead;
            }
        }

        private string GetNextReversalEventId()
        {
            return Context.GetContainerObject().LastReverseId;
        }

        /// <summary>
        /// Makes the same choice as EventIdRead but always recomputes, so call it after the account
        /// changes. Nothing happens without a record or an account.
        /// </summary>
        public void SetNewEventId(UICashPaymentEvent dataRecord)
        {
            if (dataRecord == null)
            {
                return;
            }

            if (dataRecord.Account == null)
            {
                return;
            }

            if (InReversalMode)
            {
                _lastEventIdRead = GetNextReversalEventId();
                return;
            }

            _lastEventIdRead = dataRecord.Account.Id == Context.GetContainerObject().AccountId.GetValueOrDefault()
                ? Context.GetContainerObject().NextEventId
                : ObjectService.GetNextEventId(dataRecord.Account.Id);
        }

        /// <summary>
        /// Copies the event and the mode state into the container before it is processed, and adds
        /// the record's local validation results. The form is reset for another entry after saving
        /// only when it is not a reversal, not in schedule or template mode and not set to close on
        /// record.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var spendMoneyContainer = container as ISpendMoneyContainer;
            if (spendMoneyContainer == null)
            {
                return;
            }

            spendMoneyContainer.CashPaymentEvent = DataRecord.BusinessObject;
            spendMoneyContainer.IsInEditTemplateMode = IsInEditTemplateMode;
            spendMoneyContainer.IsReadyForReconciliation = IsCalledFrom(CallingForm.GetStatement);
            spendMoneyContainer.ActionId = _actionId;
            spendMoneyContainer.UpdateTemplateOnSave = _updateTemplateOnSave;
            var validatableDataRecord = (IUIValidatableLocal)DataRecord;
            results.AddRange(validatableDataRecord.ValidationResultsLocal());
            Context.SaveWithReset = !InReversalMode && !MustExitOnSave && !CloseOnRecord;
        }

        public bool IsDirty => DataRecord.IsDirty;

        /// <summary>
        /// Clears the dirty flag and the last-created values, then keeps the id and event id that
        /// the context reports for the saved record. With no reported id, both stay null.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            DataRecord.ResetIsDirty();
            _lastCreatedId = null;
            _lastCreatedEventId = null;
            var context = Context as SpendMoneyContext;
            if (context == null)
            {
                return;
            }

            if (context.UpdatedId == null)
            {
                return;
            }

            _lastCreatedId = context.UpdatedId.Value;
            _lastCreatedEventId = context.SavedEventId;
        }

        /// <summary>
        /// Returns the saved record's id after a save, else the loaded record's id.
        /// </summary>
        public int? GetFormReturnValue() => _lastCreatedId ?? DataRecord.Id;

        public FormPrintingParams GetPrintChequeParams()
        {
            var docId = _lastCreatedId ?? DataRecord.Id;
            var item = ObjectService.GetItemById(docId);

            var formChequeParams = new FormChequeParams
            {
                RecordId = item.Id,
                NoOfCopies = 1,
                AccountId = item.AccountId,
                Layout = ChequeLayout.Payee
            };

            return formChequeParams;
        }

        public FormTemplateDefinition GetPrintChequeTemplateDefinition(IFormsFactory formsFactory)
        {
            return GetPrintChequeTemplateDefinition(formsFactory, LastUsedForm);
        }

        /// <summary>
        /// The named template is matched with a case-sensitive ordinal comparison. When it is
        /// missing, the laser A4 cheque with three remittances is used, and null is returned when
        /// neither exists.
        /// </summary>
        public FormTemplateDefinition GetPrintChequeTemplateDefinition(IFormsFactory formsFactory, string selectedFormName)
        {
            var availableFormTemplates = formsFactory
                    .GetFormTemplateDefinitions(FormCategories.Cheques)
                    .ToArray();

            var formTemplate = availableFormTemplates
                .FirstOrDefault(f => string.Equals(f.FormTemplateName, selectedFormName)) ??
                availableFormTemplates.FirstOrDefault(t => t.TemplateType == FormTemplateType.LaserA4ChequeWith3Remittances);

            return formTemplate;
        }

        public FormPrintingParams GetPrintRemittanceParams()
        {
            var formDataParams = new FormPrintingParams(_lastCreatedId ?? DataRecord.Id)
            {
                NoOfCopies = 1
            };

            return formDataParams;
        }

        public FormTemplateDefinition GetPrintRemittanceTemplateDefinition(IFormsFactory formsFactory)
        {
            var remittanceFormTemplates = formsFactory
                .GetFormTemplateDefinitions(FormCategories.Remittances, FormSubCategories.RRRemittance);

            var formTemplate = remittanceFormTemplates.FirstOrDefault();

            return formTemplate;
        }

        /// <summary>
        /// Uses the saved record's id and event id when available, falling back to the loaded
        /// record's.
        /// </summary>
        public void MarkAsPrinted()
        {
            int idToMarkAsAlreadyPrinted = _lastCreatedId ?? DataRecord.Id;
            string eventIdToMarkAsAlreadyPrinted = _lastCreatedEventId ?? DataRecord.EventId;
            ObjectService.UpdateChequeAlreadyPrinted(new[] { idToMarkAsAlreadyPrinted }, new[] { eventIdToMarkAsAlreadyPrinted });
        }

        /// <summary>
        /// Marks the remittance as sent by email for the saved or loaded record.
        /// </summary>
        public void MarkAsRemittanceDelivered()
        {
            int idToMarkAsAlreadyPrinted = _lastCreatedId ?? DataRecord.Id;
            ObjectService.UpdateDocumentAction(new[] { idToMarkAsAlreadyPrinted }, DocumentAction.Email);
        }

        /// <summary>
        /// True only when the company reports taxable payments, the card is a supplier and the
        /// supplier's extra details have reporting switched on.
        /// </summary>
        public bool IsTaxReportable
        {
            get
            {
                if (!CompanyPreferences.TaxablePaymentsReporting.GetValueOrDefault() || DataRecord.Card == null || DataRecord.Card.Type != CardType.CardSupplier)
                {
                    return false;
                }
                if (DataRecord.CardExtras != null)
                {
                    return DataRecord.CardExtras.TaxablePaymentsReporting.GetValueOrDefault();
                }
                return false;
            }
        }

        public bool IsTaxReportableEnabled
        {
            get
            {
                if (DataRecord.Card == null || DataRecord.Card.Type != CardType.CardSupplier || InReversalMode)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IgnoreExtraCardInfoChanges
        {
            get { return Context.IgnoreExtraCardInfoChanges; }
            set { Context.IgnoreExtraCardInfoChanges = value; }
        }

        public UISupplier SelectedCard
        {
            get
            {
                if (DataRecord.Card != null)
                {
                    return GetCard(DataRecord.Card.Id);
                }

                return null;
            }
        }

        private UISupplier GetCard(int id)
        {
            var supplier = Context.CreateService<ICardService>().GetItemById(id) as ISupplier;

            return GetCard(supplier);
        }

        private UISupplier GetCard(ISupplier card)
        {
            var uiCard = this.ConstructUIModel<ISupplier, UISupplier>(card);
            SetupUIModel(uiCard);

            return uiCard;
        }

        public void ClearDocumentLinkage()
        {
            InTrayDocument = null;
            PreFillFieldIndicatorState = new PreFillFieldIndicatorState();
        }

        public IPreFillFieldIndicatorState PreFillFieldIndicatorState { get; set; }

        public UIDocument InTrayDocument { get; set; }

        /// <summary>
        /// Matches the one-parameter path of OnAfterInitializedController for new records, where
        /// that parameter is an in-tray document.
        /// </summary>
        public bool WasLoadedFromInTray
        {
            get
            {
                return EntInfo.Mode == EditMode.Insert &&
                       EntInfo.Parameters != null &&
                       EntInfo.Parameters.Length == 1 &&
                       EntInfo.Parameters[0] is UIDocument;
            }
        }

        /// <summary>
        /// True when the OCR data has any of ABN, invoice number, date or amount, or at least one
        /// line item.
        /// </summary>
        public bool HasPreFillData
        {
            get
            {
                if (InTrayDocument == null || InTrayDocument.OcrData == null)
                {
                    return false;
                }

                var trad = InTrayDocument.OcrData;

                return (!string.IsNullOrWhiteSpace(trad.Abn) ||
                       !string.IsNullOrWhiteSpace(trad.InvoiceNumber) ||
                       !string.IsNullOrWhiteSpace(trad.InvoiceDate) ||
                       !string.IsNullOrWhiteSpace(trad.InvoiceAmount) ||
                       trad.LineItems.Count > 0);
            }
        }

        /// <summary>
        /// Returns 0 for files that are not online; otherwise the count keyed by this record's Uid.
        /// </summary>
        public int NumOfAttachments()
        {
            if (!Context.IsOnlineFile)
            {
                return 0;
            }

            string uid = DataRecord.Uid.ToString();
            return Context.GetCount(uid)[uid];
        }

        /// <summary>
        /// Only undoes a link this controller made, preferring the last one linked over the
        /// primary, and only when that link carries an inTrayId relationship. After a successful
        /// unlink, the linkage is cleared and all listeners are told to drop their links.
        /// </summary>
        public void UnlinkDocument()
        {
            if (!(_inTrayContainer?.DidLinkDocument ?? false))
            {
                return;
            }

            ILinkedDocument toUnlink = _inTrayContainer.LastLinkedDocument ?? _inTrayContainer.LinkedDocument;
            if (toUnlink?.Document?.Relationships?.Any(r => r.Key == "inTrayId") != true)
            {
                return;
            }

            if (!DoUnlink(toUnlink))
            {
                return;
            }

            ClearDocumentLinkage();
            UIContext.FireInTrayNotification(InTrayNotificationType.UnlinkAllRequest, null);
        }

        /// <summary>
        /// Clears the lifecycle uid on the link before unlinking. Success means the sequence
        /// returned by LogAction is empty. Exceptions are logged and give false, as does a document
        /// without an inTrayId relationship.
        /// </summary>
        public bool DoUnlink(ILinkedDocument toUnlink)
        {
            if (toUnlink?.Document?.Relationships?.Any(r => r.Key == "inTrayId") != true)
            {
                return false;
            }

            try
            {
                toUnlink.BusinessEventLifecycleUid = Guid.Empty;
                return !Logger.LogAction(() => Context.UnlinkDocument(toUnlink),
                    taken => $"UnlinkDocument => {taken}ms")
                    .Any();
            }
            catch (Exception ex)
            {
                string errorMessage = $"Could not unlink Document '{toUnlink.DocumentId}' to the CashPaymentEvent";
                Logger.ErrorException(errorMessage, ex);
            }
            return false;
        }

        /// <summary>
        /// Runs only for new records with OCR data. Non-alphanumeric characters are stripped from
        /// both sides before comparing, using the ABN in Australia and the tax id elsewhere, so "12
        /// 345-678" matches "12345678". The supplier indicator is set whenever an OCR value exists,
        /// and the taxable-payments flag is then refreshed from the resulting card.
        /// </summary>
        public void PrefillSupplierFromOcrDataIfPossible(IEnumerable<UICardLookup> supplierCards)
        {
            if (EntInfo.Mode != EditMode.Insert || InTrayDocument?.OcrData == null)
            {
                return;
            }

            string ocrAbn = InTrayDocument.OcrData.Abn;
            if (!string.IsNullOrEmpty(ocrAbn))
            {
                DataRecord.Card = supplierCards.FirstOrDefault(lookup => string.Equals(Context.ComplianceRegion != ComplianceRegion.Australia ? lookup.TaxIdNumber.RemoveAllNonAlphanumericCharacters() : lookup.Abn.RemoveAllNonAlphanumericCharacters(), ocrAbn.RemoveAllNonAlphanumericCharacters()));
                PreFillFieldIndicatorState.HasPreFilledSupplier = true;
            }

            DataRecord.TaxablePaymentsReporting = IsTaxReportable;
        }

        public string OcrAbn => InTrayDocument?.OcrData?.Abn;

        public bool HasPreFilledData { get; set; }

        /// <summary>
        /// Runs once per controller, guarded by HasPreFilledData. It does nothing in edit mode or
        /// without OCR data, and returns true when it applied values.
        /// </summary>
        public bool PrefillAdditionalDetailsFromInTrayData()
        {
            if (HasPreFilledData || EntInfo.Mode == EditMode.Edit || InTrayDocument?.OcrData == null)
            {
                return false;
            }

            DataRecord.SuppressUIPropertyChanged = true;

            System.Threading.Thread.Sleep(1000);

            IInTrayDocumentData trad = InTrayDocument.OcrData;
            if (!string.IsNullOrWhiteSpace(trad.InvoiceDate) && DateTime.TryParse(trad.InvoiceDate, out DateTime date))
            {
                DataRecord.DateOccurred = date;
                PreFillFieldIndicatorState.HasPreFilledInvoiceDate = true;
            }

            if (!string.IsNullOrWhiteSpace(trad.InvoiceNumber))
            {
                PreFillFieldIndicatorState.HasPreFilledInvoiceNumber = true;
            }
            PreFillFieldIndicatorState.HasPreFilledInvoiceComment = !string.IsNullOrWhiteSpace(trad.Comment);

            UISupplier selectedCard = SelectedCard;
            // API data supplies the amount directly; otherwise the invoice amount string is
            // parsed, giving 0 on failure. Both are treated as hundredths, so 12345 becomes
            // 123.45.
            decimal totalAmount = trad.IsFromAPI ? trad.TotalAmount : decimal.TryParse(trad.InvoiceAmount, out decimal amount) ? amount : 0;
            DataRecord.IsTaxInclusive = true;
            PreFillFieldIndicatorState.HasPreFilledTaxInclusive = true;
            // The pay address uses address index 1 of the card.
            SetPayAddress(1);
            SetSingleLine(totalAmount / 100, selectedCard);
            DataRecord.PaidAmount = totalAmount / 100;

            UpdateMemo();

            HasPreFilledData = true;
            DataRecord.SuppressUIPropertyChanged = false;

            return true;
        }

        /// <summary>
        /// Adds at most one prefill line, inserted first; later calls see the flagged line and do
        /// nothing. The supplier's expense account is applied to the line, and its tax code too
        /// when the supplier's tax code is to be used.
        /// </summary>
        private void SetSingleLine(decimal amount,UISupplier card)
        {
            if (DataRecord == null)
            {
                return;
            }

            if (DataRecord.Lines == null)
            {
                return;
            }

            if (DataRecord.Lines.Any(l => l.IsInTrayDataFillLine))
            {
                return;
            }

            UICashPaymentEventLine line = GetNewLine();
            DataRecord.Lines.PerformInsertItem(0, line);
            line.SetPrefillAmount(amount);
            line.IsPrefillFromAPI = InTrayDocument.OcrData.IsFromAPI;
            line.IsInTrayDataFillLine = true;

            if (card == null || card.BuyingDetails == null)
            {
                return;
            }

            if (card.BuyingDetails.ExpenseAccountId != null)
            {
                line.Account = card.BuyingDetails.ExpenseAccount;
            }

            if (!card.BuyingDetails.UseSupplierTaxCode)
            {
                return;
            }

            line.TaxCode = card.BuyingDetails.TaxCode;
            line.HasPreFillTaxCode = true;
        }

        private UICashPaymentEventLine GetNewLine()
        {
            var line = this.ConstructUIModel<ICashPaymentEventLineBase, UICashPaymentEventLine>(ObjectService.GetNewLine());

            line.SetContext(Context);
            return line;
        }

        /// <summary>
        /// Ignores notifications for other records by comparing the relationship value with this
        /// record's Uid. A LinkRequest with a document makes that document primary when none
        /// exists, and otherwise appends it; a LinkRequest without a document acts as an unlink.
        /// Confirm and unlink drop the documents matching DocumentUid and make the first remaining
        /// one primary, or clear the in-tray document when none remain.
        /// </summary>
        public void ReceiveInTrayNotification(InTrayNotificationType type, InTrayNotification details)
        {
            if (details?.Relationship?.Value != DataRecord?.Uid?.ToString())
            {
                return;
            }

            if (_inTrayContainer == null)
            {
                _inTrayContainer = NewLinkedDocumentsContainer();
            }

            switch (type)
            {
                case InTrayNotificationType.LinkRequest:
                    if (details.Document != null)
                    {
                        if (_inTrayContainer.LinkedDocument?.Document == null)
                        {
                            _inTrayContainer.LinkedDocuments = new [] { details.Document };
                            _inTrayContainer.LinkedDocument = GetLinkedDocument(details.Document);

                            InTrayDocument = new UIDocument(details.Document) { SourceImage = details.Document.SourceImage };
                            _fnNotify?.Invoke();
                            break;
                        }
                    }

                    if (details.Document != null)
                    {
                        _inTrayContainer.LinkedDocuments =
                            _inTrayContainer.LinkedDocuments
                                .Concat(Enumerable.Repeat(details.Document, 1))
                                .ToArray();
                        break;
                    }
                    goto case InTrayNotificationType.UnlinkAllRequest;

                case InTrayNotificationType.LinkConfirm:
                case InTrayNotificationType.UnlinkAllRequest:
                    _inTrayContainer.LinkedDocuments =
                        _inTrayContainer.LinkedDocuments
                            .Where(d => !MatchesUid(d, details.DocumentUid))
                            .ToArray();

                    IDocument first = _inTrayContainer.LinkedDocuments.FirstOrDefault();
                    _inTrayContainer.LinkedDocument = GetLinkedDocument(first);

                    if (first == null)
                    {
                        InTrayDocument = null;
                        _fnNotify?.Invoke();
                    }
                    else
                    {
                        InTrayDocument = new UIDocument(first) { SourceImage = Resources.Resources.Spinner_WhiteBackground };
                        LoadInTrayDocumentThumbnailInBackground(_inTrayContainer);
                    }
                    break;
            }
        }

        /// <summary>
        /// Matches on the document id itself or on an inTrayId relationship with that value.
        /// </summary>
        private static bool MatchesUid(IDocument document, string uid)
            => document.DocumentId == uid || document.Relationships.Any(r => r.Key == "inTrayId" && r.Value == uid);

        /// <summary>
        /// A null document gives a null link. A missing DocumentId becomes Guid.Empty, and the
        /// business event fields come from the current record or default to 0 and null.
        /// </summary>
        private ILinkedDocument GetLinkedDocument(IDocument document)
        {
            if (document == null)
            {
                return null;
            }

            ILinkedDocument link = ARLive.Dynamic.ARLiveDynamicType<ILinkedDocument>.NewInstance();
            link.BusinessEventId = DataRecord?.Id ?? 0;
            // When the record has no lifecycle uid, a new one is created and stored on the
            // business object, so later links reuse it.
            link.BusinessEventLifecycleUid = DataRecord?.BusinessObject.LifecycleUID ?? LifecycleUid();
            link.BusinessEventUid = DataRecord?.Uid?.ToString();
            link.DocumentId = Guid.Parse((document.DocumentId ?? Guid.Empty.ToString()));
            link.Document = document;
            link.DocType = InTrayDocumentType.SupplierInvoice;
            
            return link;
        }

        private Guid LifecycleUid()
        {
            Guid result = Guid.NewGuid();
            ICashPaymentEvent dataObject = DataRecord?.BusinessObject;
            if (dataObject != null)
            {
                dataObject.LifecycleUID = result;
            }
            return result;
        }

        /// <summary>
        /// Starts with an empty document array so that Concat and Where in the notification
        /// handling run without null checks.
        /// </summary>
        private static IConveyLinkedDocumentsContainer NewLinkedDocumentsContainer()
        {
            IConveyLinkedDocumentsContainer container = ARLive.Dynamic.ARLiveDynamicType<IConveyLinkedDocumentsContainer>.NewInstance();
            container.LinkedDocuments = new IDocument[0];

            return container;
        }

        public void SetThumbnailNotifier(Action fnNotify)
        {
            _fnNotify = fnNotify;
        }

        /// <summary>
        /// Must be called when the view closes so that the controller stops receiving in-tray
        /// notifications.
        /// </summary>
        public void OnViewClosing()
        {
            UIContext.InTrayNotificationSubscribers.Remove(this);
        }
    }
}
