/*
 * Drives the sale-invoice entry screen. It builds a new sale event from a container created with
 * reset parameters, which come from the launch parameters and the session store, or it loads an
 * existing sale by id or by recurring template action id. It then fills the UI data record with
 * card, account, payment, bank, freight and time-billing defaults. The line methods add, insert
 * and swap invoice lines for each layout type, and time-billing lines are derived from activity
 * slip transactions. On save, SetContainerWithObjectsToProcess copies the record and the
 * controller's bank and payment state into the container, and OnProcessContainerSuccess writes
 * last-used session values and clears per-save fields.
 */
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using Huxley.ApplicationServices.Container;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using VALNEVIK.ARLive.Dynamic;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
    using VALNEVIK.Huxley.API.ApplicationServices.Popeye;
    using VALNEVIK.Huxley.API.Configuration;
    using VALNEVIK.Huxley.API.Core;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Entities.Lines;
    using VALNEVIK.Huxley.API.Entities.TimeBilling;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Enums.OnlinePayments;
    using VALNEVIK.Huxley.API.Services.Accounting;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.API.Services.EventTemplates;
    using VALNEVIK.Huxley.API.ValueObjects;

    using VALNEVIK.Huxley.ApplicationServices.Container;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
    using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

    using VALNEVIK.Huxley.Presentation.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Controllers.Utils.Accounts;
    using VALNEVIK.Huxley.UI.Controllers.Utils.TaxCode;

    using VALNEVIK.Huxley.UI.Framework.Exception;
    using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;

    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
    using VALNEVIK.Huxley.UI.Model.Facades.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Cards;
    using VALNEVIK.Huxley.UI.Model.Facades.Common;
    using VALNEVIK.Huxley.UI.Model.Facades.Events;
    using VALNEVIK.Huxley.UI.Model.Facades.InTray;
    using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
    using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
    using VALNEVIK.Huxley.UI.Model.Interfaces;
    using VALNEVIK.Huxley.UI.Resources;
    using VALNEVIK.Huxley.UI.Utilities;

    using VALNEVIK.Huxley.Utilities;

    /// <summary>
    /// Handles the ui logic for the sale register
    /// </summary>
    
    public class EnterSalesInvoiceController : EnterSalesControllerBase<IIntSaleEventService, ISaleEvent, UISaleEventPaymentList, UISaleEventPayment, ISaleEventTemplateService, ISaleEventTemplate>
    {
        /// <summary>
        /// Backing fields for helpers that the matching private or virtual properties create from
        /// Context on first access and then reuse for the rest of the controller's life.
        /// </summary>
        private ISecureInvoicingHelper _secureInvoicingHelper;
        private IPaymentIdentificationHelper _paymentIdentificationHelper;
        private IOnlinePaymentViewController _onlinePaymentHelper;
        private IRbaSurchargeRemovalHelper _rbaSurchargeRemovalHelper;
        /// <summary>
        /// Message keys placed in PaymentScheduleButtonState.Message. Because of nameof, each value
        /// is exactly its own identifier text, so a view comparing messages must use these same
        /// strings.
        /// </summary>
        private const string EnableOnlinePayments = nameof(EnableOnlinePayments);
        private const string TurnOnOnlinePayments = nameof(TurnOnOnlinePayments);
        private const string EarlyPaymentDiscountNotSupported = nameof(EarlyPaymentDiscountNotSupported);
        private const string EnterInvoiceAmount = nameof(EnterInvoiceAmount);
        /// <summary>
        /// Set once GetNewItem has converted an order or quote.
        /// EntityInfo_GetSaleRegisterLoadAction then returns NoAction, so any later reset or save
        /// rebuilds plain new-event parameters instead of converting the same source document a
        /// second time.
        /// </summary>
        private bool _alreadyConverted;
        /// <summary>
        /// Source documents kept from conversion. OnAfterDataRecordCreated copies them onto the
        /// record, and the order also drives HasPayments and the paid-today defaults.
        /// </summary>
        private ISaleOrder _convertedOrder;
        private ISaleQuote _convertedQuote;
        /// <summary>
        /// Deposit account ids read from the container in OnAfterDataRecordCreated, but only while
        /// _bankAccountId is 0. The save path and CreateReceivePaymentEvent choose between them
        /// with DataRecord.IsBankAccount. OnProcessContainerSuccess puts _bankAccountId back to 0
        /// so the next record reads them again.
        /// </summary>
        private int _bankAccountId;
        private int _undepositedFundsAccountId;
        /// <summary>
        /// Copied from the container in GetNewItem, handed back to the container on save, and
        /// cleared after a successful save.
        /// </summary>
        private bool _updateTemplateOnSave;
        private IReceivePaymentEventService _receivePaymentEventService;
        /// <summary>
        /// When this has a value and only a back order was created, SetDocumentAction updates that
        /// order instead of the sale. Nothing in this class assigns it.
        /// </summary>
        private int? _savedOrderId;
        /// <summary>
        /// Cache for IsHybridLayout. Only that getter assigns it, so once computed the answer stays
        /// fixed for the controller's lifetime, even if lines change later.
        /// </summary>
        private bool? _isHybridLayout;
        /// <summary>
        /// Event id shown for the current record. It comes from the container when a record is
        /// created, from the record itself when one is loaded, and from the service after a
        /// reversal. EventIdRead fills it lazily when it is null.
        /// </summary>
        private string _lastEventIdRead;
        /// <summary>
        /// Cached online-invoice URLs. A null or empty value makes the next property read call the
        /// service again.
        /// </summary>
        private string _invoicePopeyePrivateUrl;
        private string _invoicePopeyeViewInvoiceCopyLink;
        /// <summary>
        /// Initializes a new instance of the <see cref="EnterSalesInvoiceController"/> class.
        /// </summary>
        public EnterSalesInvoiceController()
            : this(new MessageBoxAlert())
        {
        }
        /// <summary>
        /// Backing field for SetLastUsedParameters, true by default. When it is false, a save
        /// leaves the session's last-used values and last payment method untouched.
        /// </summary>
        private bool _setLastUsedParameters = true;
        /// <summary>
        /// Maps each invoice layout to its company default form type, for the copy-link and
        /// form-name lookups. Misc has no entry, so indexing with SavedLayoutType Misc throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<LayoutType, CompanyDefaultFormType> _mapLayoutToDefaultForm =
            new Dictionary<LayoutType, CompanyDefaultFormType>
            {
                { LayoutType.Service, CompanyDefaultFormType.Invoice_Service },
                { LayoutType.Item, CompanyDefaultFormType.Invoice_Item },
                { LayoutType.Professional, CompanyDefaultFormType.Invoice_Professional },
                { LayoutType.TimeBilling, CompanyDefaultFormType.Invoice_TimeBilling }
            };




        /// <summary>
        /// Initializes a new instance of the <see cref="EnterSalesInvoiceController"/> class.
        /// </summary>
        /// <param name="messageBoxAlert">The message box alert.</param>
        public EnterSalesInvoiceController(IMessageBoxAlert messageBoxAlert)
            : base(messageBoxAlert)
        {
        }

        /// <summary>
        /// Casts the context's current container object. Any other container type raises
        /// InvalidCastException. CreateReceivePaymentEvent reads the order payment totals through
        /// it.
        /// </summary>
        private ISaleEventContainer Container => (ISaleEventContainer)Context.GetContainerObject();

        /// <summary>
        /// Created on first access with the current Context. It removes RBA surcharges from a sale
        /// event when its own rules require it.
        /// </summary>
        private IRbaSurchargeRemovalHelper RbaSurchargeRemovalHelper => _rbaSurchargeRemovalHelper ?? (_rbaSurchargeRemovalHelper = new RbaSurchargeRemovalHelper(Context));

        /// <summary>
        /// Created on first access and bound to this controller, so the online payment view works
        /// on this controller's data record.
        /// </summary>
        public override IOnlinePaymentViewController OnlinePaymentHelper
            => _onlinePaymentHelper ?? (_onlinePaymentHelper = new OnlinePaymentViewController<UISaleEventPayment>(this));

        /// <summary>
        /// Reads straight through to the data record, so it throws NullReferenceException if no
        /// record is loaded.
        /// </summary>
        public override int? OnlinePaymentMethod => DataRecord.OnlinePaymentMethod;

        /// <summary>
        /// Re-declares Context with `new` so this class uses it as IEnterSaleContext, reaching
        /// members such as Presenter, SessionStore and OnlineRegistration without casts.
        /// </summary>
        public new IEnterSaleContext Context => base.Context;

        /// <summary>
        /// Both ids are null when there is no record or no source entity, for example before the
        /// record is built.
        /// </summary>
        protected override Guid? DataRecordUID => DataRecord?.Source?.UID;

        protected override Guid? DataRecordLifecycleUID => DataRecord?.Source?.LifecycleUID;

        /// <summary>
        /// Reads the launch parameters to choose recurring or edit-template mode, shows the
        /// payment-schedule announcement, and for time-billing launches fills the card and slip
        /// lines. It runs after the base initialization, so DataRecord already exists when the
        /// time-billing branch writes to it.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // These flags are cleared before the parameters are parsed, so the mode always
            // reflects the current launch parameters alone.
            LoadRecurringOnGetNewItem = false;
            RecurringSource = null;
            IsInEditTemplateMode = false;
            TemplateOfEditTemplateSource = null;

            // Check if we are launching from recurring
            if (EntInfo.Parameters != null)
            {
                // Recurring launches carry at least three parameters: [1] a schedule list whose
                // TemplateType is RecurringInvoice and [2] the action. Any other shape falls
                // through to normal entry.
                if (EntInfo.Parameters.Count() >= 3)
                {
                    if (EntInfo.Parameters[1] is IScheduleList scheduleList &&
                        EntInfo.Parameters[2] is SaleInvoiceActionParameter action &&
                        scheduleList.TemplateType == Huxley.Presentation.API.PresentationEntities.TemplateType.RecurringInvoice)
                    {
                        switch (action)
                        {
                            // GetResetParameters sees LoadRecurringOnGetNewItem and builds the
                            // sale from the scheduler. MustExitOnSave closes the screen after save
                            // and keeps Context.SaveWithReset false.
                            case SaleInvoiceActionParameter.LoadFromRecurring:
                                RecurringSource = scheduleList;
                                IsInRecurringMode = true;
                                LoadRecurringOnGetNewItem = true;
                                MustExitOnSave = true;
                                break;
                            // GetDataObject later loads the sale from this schedule's template by
                            // its ActionId instead of by EntInfo.Id.
                            case SaleInvoiceActionParameter.EditTemplate:
                                EditTemplateSource = scheduleList;
                                IsInEditTemplateMode = true;
                                MustExitOnSave = true;
                                break;
                        }
                    }
                }
            }

            if (IsInRecurringMode)
            {
                // Recurring mode stops here, so it shows no announcement and applies no card or
                // time-billing defaults.
                return;
            }

            if (EntInfo.Mode == EditMode.New || EntInfo.Mode == EditMode.Edit)
            {
                TryShowPaymentScheduleAnnouncement();
            }

            // if this is a new invoice from item card / professional card / transferred quote or order, then we will have some parameters.
            if (EntInfo.Parameters == null || IsInEditTemplateMode)
            {
                // Template editing also ignores the launch parameters, because its data comes from
                // the template container.
                return;
            }

            // A six-item parameter array marks a launch from activity slips: [0] the layout, [1]
            // the card id, and the items noted below. [3] is not read here.
            if (EntInfo.Parameters.Length == 6)
            {
                // Direct casts. A parameter of another type raises InvalidCastException rather
                // than being skipped.
                if ((LayoutType)EntInfo.Parameters[0] == LayoutType.TimeBilling)
                {
                    DataRecord.EnterSalesLayoutType = LayoutType.TimeBilling;
                    DataRecord.BusinessObject.CardId = (int)EntInfo.Parameters[1];

                    // Default fields based on Card
                    SetDefaultValuesForCard();

                    // Address slot 2 is tried first. If the resulting Address text has no line
                    // break, slot 1 is used instead.
                    DataRecord.SetAddress(2);

                    if (DataRecord.Address.IndexOf(Environment.NewLine, StringComparison.Ordinal) == -1)
                    {
                        DataRecord.SetAddress(1);
                    }

                    // Add the time billing lines to the sale
                    // parameters[2] = ActivitySlipTransaction, parameters[4] = use notes, parameters[5] = consolidate activities
                    bool notes = (bool)EntInfo.Parameters[4];
                    bool consolidate = (bool)EntInfo.Parameters[5];
                    // The container supplies preloaded activities and cost-per-hour maps for the
                    // lines about to be added.
                    ISaleEventContainer saleEventContainer = GetContainerObject<ISaleEventContainer>();
                    // Using `as` means a non-slip item at [2] arrives as null.
                    AddActivitySlipTransaction(EntInfo.Parameters[2] as UIActivitySlipTransaction, notes, consolidate, saleEventContainer);
                }
            }
        }

        public override LayoutType GetCurrentLayoutType()
        {
            // Falls back to the base layout while no record exists, for example during early
            // initialization.
            return !(DataRecord == null) ? DataRecord.EnterSalesLayoutType : base.GetCurrentLayoutType();
        }

        public override IDictionary<string, PropertyObject> GetCurrentProperties()
        {
            // Like the layout, the properties come from the business object once a record exists
            // and from the base class before that.
            return !(DataRecord == null) ? DataRecord.BusinessObject.Properties : base.GetCurrentProperties();
        }

        /// <summary>
        /// Sets up dialog window depends on if payment schedule exist. If exist - shows "Edit" else "Create"
        /// </summary>
        /// <returns></returns>
        public bool ExecutePaymentScheduleAction()
        {
            // Returns false when nothing is loaded. Otherwise it returns true only when a schedule
            // was created, replaced or deleted.
            UISaleEventPayment model = DataRecord;
            if (model == null)
            {
                return false;
            }

            return model.HasPaymentSchedule ?
                ExecuteEditPaymentSchedule() :
                ExecuteAddPaymentSchedule();
        }

        /// <summary>
        /// Runs a two-step wizard. The user first chooses a creation type, then fills either the
        /// custom or the automatic schedule dialog. A "Back" reply from step two reopens step one.
        /// </summary>
        private bool ExecuteAddPaymentSchedule()
        {
            // These values are captured once, before the loop, and are not refreshed between
            // wizard passes.
            var alreadyPaid = DataRecord.PaidToDateProxy;
            var amount = DataRecord.AmountProxy;
            var invoiceDate = DataRecord.DateOccurred.Date;
            var dueDate = DataRecord.DueDate.Date;
            var paymentType = DataRecord.CreditTerms.PaymentType;

            object result;
            PaymentScheduleCreationType creationType;
            object uiResult;
            IList<IInvoicePaymentSchedule> schedules;
            string backResult;

            do
            {
                // A cancelled or unexpected result, meaning anything other than a
                // PaymentScheduleCreationType, ends the wizard with false and leaves the record
                // unchanged.
                result = Context.Presenter.ShowUIViewDialog(UIViewType.InvoiceOnlinePaymentScheduleTypeModal, new EntityInfo(null, null, EditMode.New));

                if (result is PaymentScheduleCreationType)
                {
                    creationType = (PaymentScheduleCreationType)result;
                }
                else
                {
                    return false;
                }

                // The custom dialog gets a null schedules argument, while the automatic dialog
                // gets an empty list as its starting schedules. Both get the amount, the dates,
                // the amount already paid and the payment type.
                uiResult = creationType == PaymentScheduleCreationType.Custom
                    ? Context.Presenter.ShowUIViewDialog(UIViewType.InvoiceOnlinePaymentScheduleCustom, new EntityInfo(null, null, EditMode.New, amount, invoiceDate, null, dueDate, alreadyPaid, paymentType))
                    : Context.Presenter.ShowUIViewDialog(UIViewType.InvoiceOnlinePaymentScheduleAutomatic, new EntityInfo(null, null, EditMode.New, new List<IInvoicePaymentSchedule>(), amount, invoiceDate, dueDate, alreadyPaid, DataRecord.CreditTerms?.PaymentType));

                // A schedule list is the only result that changes the record. It replaces any
                // existing schedules and ends the wizard with true.
                schedules = uiResult as IList<IInvoicePaymentSchedule>;
                if (schedules != null)
                {
                    DataRecord.ReplacePaymentSchedules(schedules);
                    return true;
                }

                // For example, a result of "Back" loops to the type chooser, while null, "Cancel"
                // or any other string leaves the loop and returns false.
                backResult = uiResult as string;
            } while (backResult != null && String.Equals(backResult, "Back", StringComparison.Ordinal));

            return false;
        }

        /// <summary>
        /// Deposit-style schedules reopen the custom dialog, and all others reopen the automatic
        /// one. In both, a "DELETE" string clears the schedules, a list replaces them, and anything
        /// else returns false with no change.
        /// </summary>
        private bool ExecuteEditPaymentSchedule()
        {
            IList<IInvoicePaymentSchedule> schedules = DataRecord.PaymentSchedules;
            var alreadyPaid = DataRecord.PaidToDateProxy;
            var amount = DataRecord.AmountProxy;
            var invoiceDate = DataRecord.DateOccurred.Date;
            var dueDate = DataRecord.DueDate.Date;
            var paymentType = DataRecord.CreditTerms.PaymentType;

            if (PaymentScheduleHelper.IsDepositSchedules(schedules))
            {
                var depositResult = Context.Presenter.ShowUIViewDialog(
                    UIViewType.InvoiceOnlinePaymentScheduleCustom,
                    new EntityInfo(null, null, EditMode.Edit, amount, invoiceDate, schedules, dueDate, alreadyPaid, paymentType));

                // The string comparison is ordinal and case-sensitive, so only the exact text
                // "DELETE" clears the schedules.
                if (depositResult is string stringResult && stringResult == "DELETE")
                {
                    DataRecord.ClearPaymentSchedules();
                    return true;
                }

                if (depositResult is IList<IInvoicePaymentSchedule> replacedSchedules)
                {
                    DataRecord.ReplacePaymentSchedules(replacedSchedules);
                    return true;
                }

                return false;
            }

            // The automatic editor gets the current schedules as its starting list, in the same
            // argument slot the add wizard fills with an empty list.
            var result = Context.Presenter.ShowUIViewDialog(UIViewType.InvoiceOnlinePaymentScheduleAutomatic, new EntityInfo(null, null, EditMode.Edit, schedules, amount, invoiceDate, dueDate, alreadyPaid, DataRecord.CreditTerms?.PaymentType));

            if (result is string strResult && strResult == "DELETE")
            {
                DataRecord.ClearPaymentSchedules();
                return true;
            }

            if (result is IList<IInvoicePaymentSchedule> list)
            {
                DataRecord.ReplacePaymentSchedules(list);
                return true;
            }

            return false;
        }

        public override void CopyEventToTemplate(ISaleEvent evt, ISaleEventTemplate template)
        {
            // Template conversions and validation all go to TemplateService, and this controller
            // adds no behaviour of its own.
            TemplateService.CopyEventToTemplate(evt, template);
        }

        public override ISaleEvent CreateEventFromTemplate(ISaleEventTemplate template)
        {
            return TemplateService.CreateEventFromTemplate(template);
        }

        public override ISaleEventTemplate CreateTemplateFromEvent(ISaleEvent evt)
        {
            return TemplateService.CreateTemplateFromEvent(evt);
        }

        public override IEnumerable<IValidationResult> ValidateTemplateFromEvent(ISaleEvent evt)
        {
            return TemplateService.ValidateTemplateFromEvent(evt);
        }

        /// <summary>
        /// Prefers content already held by the container. Otherwise it asks the service for invoice
        /// email content for SavedId on every read, and nothing is cached.
        /// </summary>
        public override ICustomEmailContent CustomEmailContent
        {
            get
            {
                var container = GetContainerObject<ISaleEventContainer>();

                if (container?.CustomEmailContent != null)
                {
                    return container.CustomEmailContent;
                }

                return Context.CreateService<ICustomEmailContentService>().GetCustomEmailContent(EmailType.Invoice, SavedId);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [transaction date cant be changed].
        /// </summary>
        public override bool TransactionsCantBeChanged
        {
            // Checks run in order. Template editing never locks fields. A company preference that
            // disallows changes locks every transaction. Otherwise the container's
            // IsFinancialEditable decides, and no container means unlocked.
            get
            {
                if (IsInEditTemplateMode)
                {
                    return false;
                }

                if (CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions)
                {
                    return true;
                }

                var container = GetContainerObject<ISaleEventContainer>();
                return container != null && !container.IsFinancialEditable;
            }
        }

        /// <summary>
        /// A converted order decides the answer in any mode. It compares the foreign paid amount
        /// when the order has a currency and the local paid amount otherwise. Without an order, new
        /// records always report no payments.
        /// </summary>
        public override bool HasPayments()
        {
            return _convertedOrder != null ?
                (_convertedOrder.ForeignCurrencyId.HasValue ? _convertedOrder.PaidToDateForeign : _convertedOrder.PaidToDate.Value) != 0 :
                EntInfo.Mode != EditMode.New && (DataRecord.ForeignCurrencyId.HasValue ? DataRecord.PaidToDateForeign : DataRecord.PaidToDate.Value) != 0;
        }

        #region Data Transformers

        /// <summary>
        /// A conversion action is read only on the first pass, and only when parameter [0] is an
        /// EnterSalesFormType. Parameter [3] then holds the action. Every other launch shape gives
        /// NoAction.
        /// </summary>
        private SaleRegisterLoadAction EntityInfo_GetSaleRegisterLoadAction()
        {
            if (_alreadyConverted)
            {
                return SaleRegisterLoadAction.NoAction;
            }

            if (EntInfo.GetParameterType(0) != typeof(EnterSalesFormType))
            {
                return SaleRegisterLoadAction.NoAction;
            }

            return EntInfo.GetParameter<SaleRegisterLoadAction>(3);
        }

        /// <summary>
        /// Builds the parameters the context uses to create the sale container. Recurring loading
        /// takes precedence over the action passed in. All branches fill the same fields and differ
        /// only in the loading action, the source id, the order or quote, and the action id.
        /// </summary>
        private ISaleEventResetParameters GetResetParameters(SaleRegisterLoadAction action)
        {
            ISaleEventResetParameters initParams = new SaleEventResetParameters();
            if (LoadRecurringOnGetNewItem)
            {
                initParams.LoadingAction = SaleEventContainerLoadingAction.NewFromScheduler;
                initParams.CardId = EntityInfo_GetCardId();
                initParams.SaleId = 0;
                initParams.SaleOrder = null;
                initParams.SaleQuote = null;
                // The action id links the new sale to its recurring schedule entry, and it is 0
                // when the recurring source is missing.
                initParams.ActionId = RecurringSource == null ? 0 : RecurringSource.ActionId;
                initParams.BankAccountId = EntityInfo_GetBankAccountId();
                initParams.ActivitySlipTransaction = EntityInfo_GetActivitySlipTransaction();
                // The layout defaults to Service. LastPaymentMethodId and DefaultPaymentMethodId
                // come from different session keys, and both default to 0.
                initParams.SessionLayout = SessionStore.Get(StoreKeys.LastUsedInvoiceLayout, LayoutType.Service);
                initParams.LastPaymentMethodId = Context.SessionStore.GetInt(StoreKeys.LastPaymentMethodId, 0);
                initParams.DefaultPaymentMethodId = SessionStore.GetInt(StoreKeys.LastUsedPaymentMethod, 0);
            }
            else
            {
                switch (action)
                {
                    case SaleRegisterLoadAction.ConvertOrderToInvoice:
                        initParams.LoadingAction = SaleEventContainerLoadingAction.OrderConvertedToEvent;
                        initParams.CardId = EntityInfo_GetCardId();
                        // For conversions, parameter [1] carries the source id and [4] the order
                        // business object. Every other branch uses 0 and null.
                        initParams.SaleId = EntInfo.GetParameter<int>(1);
                        initParams.SaleOrder = EntInfo.GetBusinessObject<ISaleOrder>(4);
                        initParams.SaleQuote = null;
                        initParams.ActionId = 0;
                        initParams.BankAccountId = EntityInfo_GetBankAccountId();
                        initParams.ActivitySlipTransaction = EntityInfo_GetActivitySlipTransaction();
                        initParams.SessionLayout = SessionStore.Get(StoreKeys.LastUsedInvoiceLayout, LayoutType.Service);
                        initParams.LastPaymentMethodId = Context.SessionStore.GetInt(StoreKeys.LastPaymentMethodId, 0);
                        initParams.DefaultPaymentMethodId = SessionStore.GetInt(StoreKeys.LastUsedPaymentMethod, 0);
                        break;
                    case SaleRegisterLoadAction.ConvertQuoteToInvoice:
                        initParams.LoadingAction = SaleEventContainerLoadingAction.QuoteConvertedToEvent;
                        initParams.CardId = EntityInfo_GetCardId();
                        initParams.SaleId = EntInfo.GetParameter<int>(1);
                        initParams.SaleOrder = null;
                        initParams.SaleQuote = EntInfo.GetBusinessObject<ISaleQuote>(4);
                        initParams.ActionId = 0;
                        initParams.BankAccountId = EntityInfo_GetBankAccountId();
                        initParams.ActivitySlipTransaction = EntityInfo_GetActivitySlipTransaction();
                        initParams.SessionLayout = SessionStore.Get(StoreKeys.LastUsedInvoiceLayout, LayoutType.Service);
                        initParams.LastPaymentMethodId = Context.SessionStore.GetInt(StoreKeys.LastPaymentMethodId, 0);
                        initParams.DefaultPaymentMethodId = SessionStore.GetInt(StoreKeys.LastUsedPaymentMethod, 0);
                        break;
                    default:
                        initParams.LoadingAction = SaleEventContainerLoadingAction.NewEvent;
                        initParams.CardId = EntityInfo_GetCardId();
                        initParams.SaleId = 0;
                        initParams.SaleOrder = null;
                        initParams.SaleQuote = null;
                        initParams.ActionId = 0;
                        initParams.BankAccountId = EntityInfo_GetBankAccountId();
                        initParams.ActivitySlipTransaction = EntityInfo_GetActivitySlipTransaction();
                        initParams.SessionLayout = SessionStore.Get(StoreKeys.LastUsedInvoiceLayout, LayoutType.Service);
                        initParams.LastPaymentMethodId = Context.SessionStore.GetInt(StoreKeys.LastPaymentMethodId, 0);
                        initParams.DefaultPaymentMethodId = SessionStore.GetInt(StoreKeys.LastUsedPaymentMethod, 0);
                        break;
                }
            }

            return initParams;
        }

        /// <summary>
        /// Two launch shapes exist. A card launch is (card id, SalesLoadActionParameter). A
        /// time-billing launch has the card at [1]. Otherwise the context's saved card is used, and
        /// a saved id of 0 gives null, meaning no card.
        /// </summary>
        protected int? EntityInfo_GetCardId()
        {
            if (EntInfo.GetParameterType(1) == typeof(SalesLoadActionParameter))
            {
                return EntInfo.GetParameter<int>(0);
            }

            return EntInfo.GetParameter<LayoutType>(0) == LayoutType.TimeBilling
                     ? EntInfo.GetParameter<int>(1)
                     : Context.SavedCardId == 0
                           ? default(int?)
                           : Context.SavedCardId;
        }

        /// <summary>
        /// Always 0, so every reset-parameter set carries a bank account id of 0.
        /// </summary>
        protected int EntityInfo_GetBankAccountId()
        {
            return 0;
        }

        /// <summary>
        /// Only time-billing launches carry a slip at [2]. For other layouts, or when the slip is
        /// missing, null is returned.
        /// </summary>
        protected IActivitySlipTransaction EntityInfo_GetActivitySlipTransaction()
        {
            if (EntInfo.GetParameter<LayoutType>(0) != LayoutType.TimeBilling)
            {
                return null;
            }

           var slip = EntInfo.GetParameter<UIActivitySlipTransaction>(2);
           return (slip == null) ? null : slip.BusinessObject;
        }

        #endregion

        /// <summary>
        /// Builds a fresh sale event. It resets the container so nothing from a previous record
        /// carries over, works out the load action and parameters, asks the context for a new
        /// container, and throws ObjectDoesNotExist if the container has no sale event.
        /// </summary>
        public override ISaleEvent GetNewItem()
        {
            Context.ResetContainer();

            var action = EntityInfo_GetSaleRegisterLoadAction();
            var initParams = GetResetParameters(action);
           

            var container = Context.GetCompositeObjectNewSaleEventContainer(initParams);
            if (container?.SaleEvent == null)
            {
                throw new HuxleyUIException(UIExceptionCode.ObjectDoesNotExist);
            }

            // Recurring loads keep whatever online-payment and surcharge settings the container
            // produced, and the defaults below are skipped.
            if (!LoadRecurringOnGetNewItem)
            {
                // Enabled gives 1 only when the merchant default is on, and 0 otherwise.
                // NotSupported gives 0. NotUsed, Pending and TerminateImmediate give 1. Any other
                // status leaves the container's value as it is.
                switch (Context.OnlineRegistration.OnlinePaymentsRegistrationStatus)
                {
                    case OnlinePaymentsRegistrationStatus.Enabled:
                        container.SaleEvent.OnlinePaymentMethod = Context.OnlineRegistration.OipMerchantDefault ? 1 : 0;
                        break;
                    case OnlinePaymentsRegistrationStatus.NotSupported:
                        container.SaleEvent.OnlinePaymentMethod = 0;
                        break;
                    case OnlinePaymentsRegistrationStatus.NotUsed:
                    case OnlinePaymentsRegistrationStatus.Pending:
                    case OnlinePaymentsRegistrationStatus.TerminateImmediate:
                        container.SaleEvent.OnlinePaymentMethod = 1;
                        break;
                }

                // Surcharging is allowed only when customer payment surcharging is registered as
                // enabled. BPay follows the merchant default.
                container.SaleEvent.CanApplySurcharge = Context.CustomerPaymentSurchargingRegistrationStatus == CustomerPaymentSurchargingRegistrationStatus.CustomerPaymentSurchargingEnabled;
                container.SaleEvent.CanApplyBPay = Context.OnlineRegistration.OipBpayMerchantDefault;
            }

            switch (initParams.LoadingAction)
            {
                case SaleEventContainerLoadingAction.OrderConvertedToEvent:
                    // Prefers the order passed in the parameters and falls back to the container's
                    // converted order. A missing order, or one already Complete, throws
                    // ObjectDoesNotExist, so a completed order cannot be turned into an invoice.
                    _convertedOrder = initParams.SaleOrder ?? container.ConvertedSaleOrder;
                    if (_convertedOrder == null || _convertedOrder.Status == SaleOrderStatus.Complete)
                    {
                        throw new HuxleyUIException(UIExceptionCode.ObjectDoesNotExist);
                    }

                    // Marks the conversion as consumed so later resets rebuild as plain new
                    // events.
                    _alreadyConverted = true;
                    IsConverted = true;
                    break;
                case SaleEventContainerLoadingAction.QuoteConvertedToEvent:
                    // Quotes have no status check. A null quote is accepted, and the rate defaults
                    // later simply skip it.
                    _convertedQuote = initParams.SaleQuote ?? container.ConvertedSaleQuote;
                    _alreadyConverted = true;
                    IsConverted = true;
                    break;
                default:
                    IsConverted = false;
                    break;
            }

            // Taken from the container now and sent back unchanged on save.
            _updateTemplateOnSave = container.UpdateTemplateOnSave;

            // Applied before the event is returned, so the data record is built from the adjusted
            // event.
            RbaSurchargeRemovalHelper.ApplySurchargeRemovalIfRequired(container.SaleEvent);
            return container.SaleEvent;
        }

        /// <summary>
        /// Fills a newly created UI record. It runs activity lookup, event id, conversion links,
        /// asset account, date, card, tax mode, account, payment details, paid-today values, bank
        /// or undeposited account, freight, delivery status, line events and linked documents, in
        /// that order. The card defaults come before the payment details because those read
        /// SelectedCard.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UISaleEventPayment dataRecord)
        {
            var container = GetContainerObject<ISaleEventContainer>();
            SetupUiFieldObjectsForLines(dataRecord, container);

            // Event id for the current layout, read from the container's next-id fields.
            _lastEventIdRead = GetNextEventIdFromContainer();
            dataRecord.ConvertedFromOrder = _convertedOrder;
            dataRecord.ConvertedFromQuote = _convertedQuote;

            // The default asset account is applied only when the container supplied none. It stays
            // unset when no non-header account matches the setting.
            if (!container.SaleEvent.AccountId.HasValue)
            {
                var defaultAccount = GetDefaultAssetAccount();
                if (defaultAccount != null)
                {
                    dataRecord.BusinessObject.AccountId = defaultAccount.Id;
                }
            }

            // Fresh invoices take the last date used in this session, or today. Converted ones
            // keep their source document's date.
            if (!IsConverted)
            {
                dataRecord.DateOccurred = Context.SessionStore.GetDateTime(StoreKeys.LastUsedSaleInvoiceDate, DateUtility.TodayForClient());
            }

            if (EntInfo.Parameters != null)
            {
                // A two-item (card id, action) launch re-reads the card from the lookup cache and
                // applies its defaults.
                if (EntInfo.Parameters.Length == 2)
                {
                    // load selected card data from UIObjectCache again
                    if (EntInfo.Parameters[0] is int && EntInfo.Parameters[1] is SalesLoadActionParameter)
                    {
                        ICardLookup selectedCard;
                        if (Context.TryGetLookupObject(Convert.ToInt32(EntInfo.Parameters[0]), out selectedCard))
                        {
                            dataRecord.Card = ConstructUIModel<ICardLookup, UICardLookup>(selectedCard);
                            SetupUIModel(dataRecord.Card);
                        }

                        SalesLoadAction = (SalesLoadActionParameter)EntInfo.Parameters[1];
                        // Clearing [0] makes the `is int` test above fail on later record
                        // creations, so the card is applied only to the first record of this
                        // launch.
                        EntInfo.Parameters[0] = null;
                        SetDefaultValuesForCard();
                    }
                }
            }

            if (!IsInRecurringMode && !IsConverted)
            {
                // Only fresh, non-recurring, non-converted invoices inherit the last-used
                // tax-inclusive setting.
                dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
            }

            if (dataRecord.BusinessObject.AccountId.HasValue)
            {
                // The account is resolved after the default asset account may have been assigned,
                // so that default also gets a display model.
                dataRecord.Account = this.GetAccountByID(dataRecord.BusinessObject.AccountId.Value);
                SetupUIModel(dataRecord.Account);
            }

            if (SelectedCard != null)
            {
                // The card's payment details are cloned for invoice use. When the card has no
                // payment method, the container's default method id is used instead.
                dataRecord.PaymentDetails = SelectedCard.PaymentDetails.Clone(UIPaymentDetails.PaymentDetailsServices.Invoice);
                if (SelectedCard.PaymentDetails.PaymentMethod == null)
                {
                    dataRecord.PaymentDetails.PaymentMethodId = container.PaymentMethodId;
                }
            }
            else
            {
                var paymentDetails = ConstructUIModel<IPaymentDetails, UIPaymentDetails>(container.PaymentDetails);
                SetupUIModel(paymentDetails);
                dataRecord.PaymentDetails = paymentDetails;
            }

            // A converted order with a nonzero local paid-to-date carries its deposit over.
            // Foreign orders copy the foreign paid amount, or, when that is 0, only set the manual
            // exchange rate from the currency lookup. Local orders copy the local paid amount.
            if (_convertedOrder != null && _convertedOrder.PaidToDate.Value != 0)
            {
                if (_convertedOrder.ForeignCurrencyId.HasValue)
                {
                    if (_convertedOrder.PaidToDateForeign != 0)
                    {
                        dataRecord.PaidTodayForeign = _convertedOrder.PaidToDateForeign;
                    }
                    else
                    {
                        if (Context.TryGetLookupObject(_convertedOrder.ForeignCurrencyId.Value, out ICurrencyLookup currencyLookup))
                        {
                            dataRecord.CurrencyExchangeRate = currencyLookup.ManualExchangeRate;
                        }
                    }
                }
                else
                {
                    dataRecord.PaidToday = _convertedOrder.PaidToDate.Value;
                }
            }

            // Foreign-currency quotes preset the manual exchange rate. They never carry a paid
            // amount.
            if (_convertedQuote != null)
            {
                if (_convertedQuote.ForeignCurrencyId.HasValue)
                {
                    if (Context.TryGetLookupObject(_convertedQuote.ForeignCurrencyId.Value, out ICurrencyLookup currencyLookup))
                    {
                        dataRecord.CurrencyExchangeRate = currencyLookup.ManualExchangeRate;
                    }
                }
            }

            string bankAccountName = string.Empty;
            string undepositedFundBankAccount = string.Empty;
            bool isUndepositedFund = false;
            bool isBankAccount = false;
            // Deposit accounts are read only while _bankAccountId is 0. Each name is formatted as
            // display text, three spaces, then the account name, for example "1-1110   Cheque
            // Account".
            if (_bankAccountId == 0)
            {
                Func<UIAccountLookup, string> formatString = a => string.Format("{0}   {1}", a.DisplayAccountText, a.AccountName);

                if (container.BankAccount != null)
                {
                    var accountLookup = new UIAccountLookup(container.BankAccount);
                    bankAccountName = formatString(accountLookup);
                    _bankAccountId = accountLookup.Id;
                }

                if (container.UnDepositedFundAccount != null)
                {
                    var accountLookup = new UIAccountLookup(container.UnDepositedFundAccount);
                    undepositedFundBankAccount = formatString(accountLookup);
                    _undepositedFundsAccountId = accountLookup.Id;
                }

                // Undeposited funds are chosen only when the company groups undeposited funds and
                // the container supplied such an account. Otherwise the bank account is chosen.
                if (CompanyPreferences.GroupUndepositedFunds && container.UnDepositedFundAccount != null)
                {
                    isUndepositedFund = true;
                }
                else
                {
                    isBankAccount = true;
                }
            }

            // These four fields are always written. A record created while _bankAccountId was
            // already nonzero gets both flags false and both names empty.
            dataRecord.IsBankAccount = isBankAccount;
            dataRecord.IsUndepositedFund = isUndepositedFund;
            dataRecord.BankAccountName = bankAccountName;
            dataRecord.UndepositedFundBankAccount = undepositedFundBankAccount;

            dataRecord.IsEditPaymentMethodAllowed = true;

            // A new freight line is created whenever freight applies. Its tax code is defaulted
            // from the card here only for recurring loads with a card.
            if (IsFreightLineRequired())
            {
                ISaleEventFreightLine freightLine = Context.CreateService<ISaleEventService>().GetNewFreightLine();
                dataRecord.MakeFreightLine(freightLine);
                if (IsInRecurringMode && SelectedCard != null)
                {
                    var customerSellingDetails = SelectedCard.SellingDetails;
                    CheckAndDefaultFreightTaxCode(customerSellingDetails.FreightTaxCodeId, dataRecord);
                }
            }

            // APPMD-6509: Default DeliveryStatus to No Action
            if (!IsInRecurringMode && dataRecord.ConvertedFromQuote == null && dataRecord.ConvertedFromOrder == null)
            {
                // Converted and recurring invoices keep the delivery status they arrived with.
                dataRecord.DeliveryStatus = UIDocumentAction.None;
            }

            // SetContainerWithObjectsToProcess sends a slip only while this property is non-null,
            // so clearing it stops a slip from a previous record being attached to this one.
            ActivitySlipTransaction = null;
            // Each record creation subscribes once. UnhookItemRemovedEvent removes the handler on
            // reset and cleanup, so old lines stop calling back into the controller.
            dataRecord.Lines.ItemRemoved += LinesItemRemoved;
            InitializeLocalizedTaxLabel(dataRecord);
            // When converting an order on an online file, the invoice gets a new UID before it is
            // saved, flagged with UseSuppliedUid. This lets the order's linked documents be copied
            // to the invoice's id straight away.
            if (IsConverted && _convertedOrder?.UID != null)
            {
                if (dataRecord.Source is IEntityUidSupport saleInvoiceUidDetails && Context.IsOnlineFile)
                {
                    var newGuid = Guid.NewGuid();
                    saleInvoiceUidDetails.UID = newGuid;
                    saleInvoiceUidDetails.UseSuppliedUid = true;

                    // The lifecycle root is the record's own lifecycle UID when one exists, and a
                    // new one otherwise.
                    var rootGuid = DataRecordLifecycleUID ?? Guid.NewGuid();

                    var copiedLinkedDocuments = Context.CopyLinkedDocumentsFromOrderToInvoice((Guid)_convertedOrder.UID, newGuid, rootGuid);
                    // The in-tray notification and the linked-document container are set up only
                    // when at least one document was actually copied. The first copied document
                    // becomes the current linked document.
                    if (copiedLinkedDocuments.Length > 0)
                    {
                        var container2 = ARLiveDynamicType<IConveyLinkedDocumentsContainer>.NewInstance();

                        container2.LinkedDocuments = copiedLinkedDocuments;
                        container2.LinkedDocument = GetLinkedDocument(copiedLinkedDocuments.First());
                        LinkedDocumentContainer = container2;

                        UIContext.FireInTrayNotification(
                            InTrayNotificationType.DocumentsReceived,
                            new InTrayNotification
                            {
                                Count = copiedLinkedDocuments.Length,
                                Relationship = new AttachmentRelationship { Key = "InvoiceUID" }
                            });
                    }
                }
            }
        }

        private void UnhookItemRemovedEvent()
        {
            // The record's line collection is touched only when a record is loaded, so reset or
            // cleanup before loading is a no-op.
            if (IsDataRecordLoaded == true)
            {
                DataRecord.Lines.ItemRemoved -= LinesItemRemoved;
            }
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // The handler is detached before the base reset replaces the record, while the old
            // record is still reachable.
            UnhookItemRemovedEvent();
            base.OnResetData(repopulateOnly);
        }

        public override void StoreUIDataInput()
        {
            // Keeps the current business object in LastSalesSaved.
            LastSalesSaved = GetDataRecord().BusinessObject;
        }

        protected override void Cleanup()
        {
            UnhookItemRemovedEvent();
            base.Cleanup();
        }

        /// <summary>
        /// Prefers the activity preloaded in the container together with its default rate. If it is
        /// absent, or the container has no activities, the activity is loaded through
        /// ActivityService and the rate is null. FirstOrDefault on a missing key gives a pair whose
        /// Key is null.
        /// </summary>
        private UIActivity GetActivityFromContainer(ISaleEventContainer container, int activityId, out decimal? defaultRate)
        {
            var containerActivity = container.Activities != null
                ? container.Activities.FirstOrDefault(a => a.Key.Id == activityId)
                : new KeyValuePair<IActivity, decimal?>(null, null);

            UIActivity activity;
            if (containerActivity.Key != null)
            {
                activity = new UIActivity(containerActivity.Key);
                defaultRate = containerActivity.Value;
            }
            else
            {
                activity = new UIActivity(ActivityService.GetItemById(activityId));
                defaultRate = null;
            }

            SetupUIModel(activity);

            return activity;
        }

        /// <summary>
        /// Without a container or map, the line's own cost per hour is used. With a map, a slip id
        /// that is not in it leaves TryGetValue at 0. For example, slip 7 missing from the map
        /// gives a cost of 0, not the line's value.
        /// </summary>
        private static decimal GetCostPerHourFromContainer(ISaleEventContainer container, UIActivitySlipTransactionLine line)
        {
            if (container == null || container.CostPerHourBySlipId == null)
            {
                return line.CostPerHour;
            }

            decimal costPerHour;
            container.CostPerHourBySlipId.TryGetValue(line.ActivitySlipId, out costPerHour);
            return costPerHour;
        }

        /// <summary>
        /// Use slip transaction lines to add lines to the time billing invoice
        /// Allow ability of consolidating (grouping) invoice lines if they are for the same activity AND JOB
        /// </summary>
        /// <param name="slipTransaction"></param>
        /// <param name="notes">if true use the notes in the description</param>
        /// <param name="saleContainer"></param>
        internal override void
            SetLineByConsolidate(UIActivitySlipTransaction slipTransaction, bool notes, ISaleContainer saleContainer)
        {
            // Groups by activity, job and rate, so lines that differ in any of the three stay
            // separate. For example, 21 h and 12 h of activity 334 at 50 on the same job become
            // one 33 h line worth 1650.
            var actSlipTranLines = slipTransaction.TransactionLines
                .GroupBy(c => new { c.ActivityId, c.JobId, c.Rate })
                .Select(g => g);

            var saleEventContainer = (ISaleEventContainer)saleContainer;
            foreach (var stl in actSlipTranLines)
            {
                UISaleEventTimeBillingLine uiSaleLine = null;
                // The first line of each group supplies the date, notes, activity and fallback
                // rate. Units, amounts and cost of sales are summed over the group, with each
                // slip's units priced at that slip's cost per hour.
                uiSaleLine = AddUiTimeBillingLine(DataRecord,
                        stl.First(),
                        stl.Sum(x => x.Units),
                        stl.Sum(x => x.Amount),
                        stl.Sum(x => x.Units * GetCostPerHourFromContainer(saleEventContainer, x)), notes, saleEventContainer);

                // Every source line in the group points to the one sale line, so removing that
                // line can find all of its slips.
                stl.ForEach(stl1 => stl1.SaleTimeBillingLineReference = uiSaleLine.BusinessObject);
            }
        }

        // Creates a time billing line for each activity slip transaction line
        // Doesnt consolidate (group) invoice lines if theyre for the same activity and job
        //  id        name    hrs   rate income
        //  334   consult    21     50   1050
        //  334   consult    12     50    600
        //  334   consult    11     50    550
        internal override void SetActivitySlipTransLine(
            UIActivitySlipTransaction slipTransaction, bool notes, ISaleContainer saleContainer)
        {
            // Creates one sale line per slip line without grouping, and each slip line points to
            // its own sale line.
            var saleEventContainer = (ISaleEventContainer)saleContainer;
            foreach (var stl in slipTransaction.TransactionLines)
            {
                var uiSaleLine = AddUiTimeBillingLine(DataRecord,
                    stl,
                    stl.Units,
                    stl.Amount,
                    (stl.Units * GetCostPerHourFromContainer(saleEventContainer, stl)),
                    notes,
                    saleEventContainer);
                stl.SaleTimeBillingLineReference = uiSaleLine.BusinessObject;
            }
        }

        /// <summary>
        /// Creates one time-billing line from a slip line with the given totals. It needs a
        /// selected card, because the card's selling details are read directly.
        /// </summary>
        private UISaleEventTimeBillingLine AddUiTimeBillingLine(
            UISaleEvent dataRecord,
            UIActivitySlipTransactionLine slipTransactionLine,
            decimal unitCount,
            decimal totalAmount,
            decimal costOfSales,
            bool notes,
            ISaleEventContainer saleEventContainer)
        {
            var uiSaleLine = new UISaleEventTimeBillingLine(LocalService.GetNewTimeBillingLine());
            UITaxCode customerSoldTaxCode = null;
            var activityId = slipTransactionLine.ActivityId;
            decimal? defaultRate;
            var uiActivity = GetActivityFromContainer(saleEventContainer, activityId, out defaultRate);
            SetupUIModel(uiActivity);

            // The activity's sold tax code is used only when the card does not force its own
            // customer tax code.
            if (!SelectedCard.SellingDetails.UseCustomerTaxCode)
            {
                customerSoldTaxCode = this.GetTaxCodeByID(uiActivity.SoldTaxCode.Id);
            }

            SetupUIModel(uiSaleLine);
            // The line is attached to the record and added to its lines before any field is set.
            uiSaleLine.InjectParentUIEvent(dataRecord);
            dataRecord.Lines.Add(uiSaleLine);

            // Date
            uiSaleLine.Date = slipTransactionLine.ActivitySlipDate;
            if (uiActivity != null)
            {
                uiSaleLine.SetActivity(uiActivity, defaultRate, false);
                // Notes win when requested. Otherwise the activity description is used when the
                // activity asks for it, and its name when it does not.
                uiSaleLine.DefaultDescription = notes
                    ? slipTransactionLine.Notes
                    : uiActivity.UseDescription ? uiActivity.Description : uiActivity.ActivityName;

                uiSaleLine.Account = uiActivity.IncomeAccount;

                uiSaleLine.TaxCode = SelectedCard.SellingDetails.UseCustomerTaxCode
                    ? GetTaxCode(SelectedCard.SellingDetails.TaxCodeId)
                    : customerSoldTaxCode;
                uiSaleLine.UnitCount = unitCount;
                // Amount is assigned while the line is marked tax exclusive. Afterwards the line
                // takes the record's own tax setting.
                uiSaleLine.IsTaxExclusive = true;
                // The unit rate below is Amount / UnitCount rounded to 2 places, for example 1650
                // / 33 = 50.00 or 100 / 3 = 33.33. With zero units, the slip's own rate is used.
                uiSaleLine.Amount = totalAmount;

                // Dividing the amount to the unitcount to get the unit rate.
                uiSaleLine.UnitRate = uiSaleLine.UnitCount != 0 ?
                    Decimal.Round(uiSaleLine.Amount / uiSaleLine.UnitCount, 2) :
                    slipTransactionLine.Rate;
                uiSaleLine.IsTaxExclusive = dataRecord.IsTaxExclusive;
                uiSaleLine.BusinessObject.JobId = slipTransactionLine.JobId;
                uiSaleLine.Account = uiActivity.IncomeAccount;
                // Cost of sales is the caller's units × cost-per-hour total.
                uiSaleLine.CostOfSales = costOfSales;
            }

            return uiSaleLine;
        }

        private void LinesItemRemoved(UIObject item)
        {
            // Only time-billing lines are tied to slips, and other removed lines are ignored.
            UISaleEventTimeBillingLine uiTimeBillingLineToRemove = item as UISaleEventTimeBillingLine;
            if (uiTimeBillingLineToRemove != null)
            {
                RemoveActivitySlipTransactionLinesReferenced(uiTimeBillingLineToRemove);
            }
        }

        /// <summary>
        /// Prepares the reversing copy. The event id is cleared so a new one is drawn from the
        /// service. When the original record is of the expected type, its layout, tax mode and
        /// event id carry over, and the id is placed into the reversal memo format.
        /// </summary>
        public override void OnAfterReversal(IUIObject orginalDataRecord)
        {
            var uiOriginalDataRecord = orginalDataRecord as UISaleEventPayment;
            DataRecord.EventId = null;

            if (uiOriginalDataRecord == null)
            {
                // Without a usable original, the Service layout's id sequence is used.
                _lastEventIdRead = GetNextEventIdFromService(LayoutType.Service);
                return;
            }

            _lastEventIdRead = GetNextEventIdFromService(uiOriginalDataRecord.EnterSalesLayoutType);
            DataRecord.IsTaxInclusive = uiOriginalDataRecord.IsTaxInclusive;
            DataRecord.EnterSalesLayoutType = uiOriginalDataRecord.EnterSalesLayoutType;
            DataRecord.Memo = string.Format(Languages.Sale_ReversalMemoText, uiOriginalDataRecord.EventId);
        }

        /// <summary>
        /// Sets the selected card payment details.
        /// </summary>
        public override void SetSelectedCardPaymentDetails()
        {
            // Payment details are replaced only when the record already has some. When the card
            // has no payment method, the clone gets the default payment method id. Credit terms
            // are copied whenever a card is selected.
            if (SelectedCard != null)
            {
                if (DataRecord.PaymentDetails != null)
                {
                    var container = GetContainerObject<ISaleEventContainer>();
                    if (SelectedCard.PaymentDetails.PaymentMethod == null)
                    {
                        DataRecord.PaymentDetails = SelectedCard.PaymentDetails.Clone(UIPaymentDetails.PaymentDetailsServices.Invoice, container.PaymentDetails);
                        DataRecord.PaymentDetails.PaymentMethodId = GetDefaultPaymentMethodId();
                    }
                    else
                    {
                        DataRecord.PaymentDetails = SelectedCard.PaymentDetails.Clone(UIPaymentDetails.PaymentDetailsServices.Invoice, container.PaymentDetails);
                    }
                }

                DataRecord.CreditTerms = SelectedCard.CreditTerms;
            }
        }

        /// <summary>
        /// Gets the sale event.
        /// </summary>
        /// <returns>
        /// The sale event.
        /// </returns>
        public override ISaleEvent GetDataObject()
        {
           
            // Loads an existing sale. Template editing loads by the schedule's action id and keeps
            // the template. Otherwise a missing EntInfo.Id returns null, and a reversal shows a
            // please-wait indicator around the load. DoEvents lets it paint or disappear
            // immediately.
            ISaleEventContainer container;

            if (IsInEditTemplateMode)
            {
                container = Context.GetSaleEventContainerFromTemplateByActionId(EditTemplateSource.ActionId);
                TemplateOfEditTemplateSource = container.SaleEventTemplate;
            }
            else
            {
                try
                {
                    if (EntInfo.Id == null)
                    {
                        return null;
                    }

                    if (InReversalMode)
                    {
                        ReverseTransactionProgress.ShowReverseTransactionPleaseWait();
                        System.Windows.Forms.Application.DoEvents();
                    }

                    container = Context.GetSaleEventContainerById((int)EntInfo.Id, InReversalMode);
                }
                finally
                {
                    // The finally block hides the indicator even when the load throws.
                    if (InReversalMode)
                    {
                        ReverseTransactionProgress.HideReverseTransactionPleaseWait();
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }

            // A missing container or sale event raises ObjectDoesNotExist, never a null result.
            if (container == null || container.SaleEvent == null)
            {
                throw new HuxleyUIException(UIExceptionCode.ObjectDoesNotExist);
            }

            return container.SaleEvent;
        }

        /// <summary>
        /// Checks the tax code of the freight line and sets the default tax code.
        /// </summary>
        /// <param name="freightTaxCodeId">The id of the freight tax code.</param>
        /// <param name="dataRecord">The data record.</param>
        private void CheckAndDefaultFreightTaxCode(int freightTaxCodeId, UISaleEventPayment dataRecord)
        {
            // An existing freight tax code is never overwritten. A new one comes from the
            // reference cache, or is built through the tax code service when the cache has none.
            if (dataRecord.FreightTaxCode == null)
            {
                if (Context.TryGetReferenceObject(freightTaxCodeId, out ITaxCode taxCodeLookup))
                {
                    dataRecord.FreightTaxCode = ConstructUIModel<ITaxCode, UITaxCode>(taxCodeLookup);
                }
                else
                {
                    dataRecord.FreightTaxCode = ConstructUIModel<ITaxCodeService, ITaxCode, UITaxCode>(freightTaxCodeId);
                }
            }
        }

        private void SetupUiFieldObjectsForLines(UISaleEvent dataRecord, ISaleEventContainer container)
        {
            // Gives each time-billing line its activity model from the container's LineActivities.
            // Lines without an activity id, or whose activity is not in that list, are left as
            // they are.
            foreach (var dataRecordLine in dataRecord.Lines.OfType<UISaleEventFinancialLine>())
            {
                var itemLookupLine = dataRecordLine as UISaleEventTimeBillingLine;

                if (itemLookupLine != null)
                {
                    if (itemLookupLine.BusinessObject.ActivityId.HasValue)
                    {
                        var actvity = container.LineActivities.FirstOrDefault(i => i.Id.Equals(itemLookupLine.BusinessObject.ActivityId.GetValueOrDefault()));

                        if (actvity != null)
                        {
                            itemLookupLine.InjectActivity(ConstructUIModel<IActivity, UIActivity>(actvity));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a loaded record. The base work runs first, then the card, line activities, freight
        /// and customer tax codes, the balance snapshot, saved info, the slip and the line-removal
        /// handler. Surcharge removal follows only when editing.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UISaleEventPayment dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            var container = GetContainerObject<ISaleEventContainer>();

            _lastEventIdRead = dataRecord.EventId;

            // When the sale has no card, id 0 is looked up and normally nothing is found.
            if (Context.TryGetLookupObject(container.SaleEvent.CardId.GetValueOrDefault(), out ICardLookup cardLookup))
            {
                dataRecord.Card = ConstructUIModel<ICardLookup, UICardLookup>(cardLookup);
                SetupUIModel(dataRecord.Card);
            }

            SetupUiFieldObjectsForLines(dataRecord, container);

            if (SelectedCard != null)
            {
                ICustomerSellingDetailsLookup sellingDetails = SelectedCard.SellingDetails;

                // Assign freight tax code to data record
                if (IsFreightLineRequired())
                {
                    CheckAndDefaultFreightTaxCode(sellingDetails.FreightTaxCodeId, dataRecord);
                }

                if (sellingDetails.UseCustomerTaxCode)
                {
                    // A customer tax code missing from the reference cache leaves CustomerTaxCode
                    // null.
                    DataRecord.CustomerTaxCode = Context.TryGetReferenceObject(sellingDetails.TaxCodeId, out ITaxCode taxCode)
                        ? ConstructUIModel<ITaxCode, UITaxCode>(taxCode)
                        : null;
                }
            }

            // Snapshot of the balance due as loaded, taken before any user edits.
            OriginalBalanceDue = dataRecord.BalanceDue;

            // Set IsInEditTemplateMode on uiDataRecord
            DataRecord.IsInEditTemplateMode = IsInEditTemplateMode;

            SetSavedInfo(dataRecord.BusinessObject);

            // The slip is loaded once, and only when none is held already and this is not a
            // reversal.
            if (dataRecord.ActivitySlipTransactionId.HasValue && ActivitySlipTransaction == null && !InReversalMode)
            {
                var slip = ActivitySlipTransactionService.GetItemById(dataRecord.ActivitySlipTransactionId.Value);
                ActivitySlipTransaction = ConstructUIModel<IActivitySlipTransaction, UIActivitySlipTransaction>(slip);
            }

            dataRecord.Lines.ItemRemoved += LinesItemRemoved;
            InitializeLocalizedTaxLabel(dataRecord);

            if (EntInfo.Mode == EditMode.Edit || IsInEditTemplateMode)
            {
                // View-only loads keep the sale exactly as stored, and only Edit or template
                // editing removes the surcharge.
                RbaSurchargeRemovalHelper.ApplySurchargeRemovalIfRequired(dataRecord.BusinessObject);
            }
        }

        private void InitializeLocalizedTaxLabel(UISaleEvent dataRecord)
        {
            // New Zealand files get their own tax-code label, and all other regions share the
            // default label.
            dataRecord.LocalizedTaxLabel = ComplianceRegion == ComplianceRegion.NewZealand
                ? Languages.EnterSalesBase_ddlTax_Code_NZ
                : Languages.EnterSalesBase_ddlTax_Code;
        }

        protected override int GetLineCount()
        {
            // Without a loaded record the count is 0, so callers need no null check.
            if (!IsDataRecordLoaded)
            {
                return 0;
            }

            return DataRecord.Lines.Count;
        }

        /// <summary>
        /// Switches the record to a new layout. With no record, or the same layout, nothing changes
        /// and true is returned. If the base rejects the switch, false is returned and the record
        /// is untouched.
        /// </summary>
        public override bool SetLayoutType(LayoutType layoutType, bool copyLines)
        {
            // apply new layout type

#pragma warning disable S2259 // Null pointers should not be dereferenced
            if (DataRecord != null && DataRecord.EnterSalesLayoutType != layoutType)
            {
                if (!base.SetLayoutType(layoutType, copyLines))
                {
                    return false;
                }
#pragma warning restore S2259 // Null pointers should not be dereferenced

                var container = GetContainerObject<ISaleEventContainer>();
                var currentCardId = GetSelectedCardId();
                // A record with no card updates the context with card id 0.
                Context.UpdateContext(currentCardId.GetValueOrDefault());

                var lines = new List<IUIEnterSalesLineBase>();
                var previousLayout = DataRecord.EnterSalesLayoutType;

                // The line count is taken once. Each pass moves the current first line into the
                // list and removes it, so the record ends with no lines.
                for (int i = 0, l = DataRecord.Lines.Count; i < l; i++)
                {
                    lines.Add(DataRecord.Lines.FirstOrDefault());
                    DataRecord.Lines.RemoveAt(0);
                }

                // Lines are copied only when neither the old nor the new layout is Item or
                // TimeBilling. For example, Service to Professional keeps its lines, while Service
                // to Item drops them.
                bool shouldCopyLines = (copyLines && previousLayout != LayoutType.Item && layoutType != LayoutType.Item &&
                                        previousLayout != LayoutType.TimeBilling && layoutType != LayoutType.TimeBilling);

                // The new layout is set before the clones are added, so AddNewLine creates lines
                // of the new layout.
                DataRecord.EnterSalesLayoutType = layoutType;

                // add new lines to line control

                if (shouldCopyLines)
                {
                    // append cloned lines
                    foreach (var uiLine in lines)
                    {
                        // A blank line of the new layout and the same line type is added, then
                        // filled from the old line.
                        CloneEnterSalesDataRecordLineItem(AddNewLine(uiLine.LineType), uiLine);
                    }

                    // need to set further details AFTER cloning
                    SetupUiFieldObjectsForLines(DataRecord, container);
                }

                // The event id is read again because Misc draws from a different sequence.
                _lastEventIdRead = GetNextEventIdFromContainer();

                // The freight line follows the new layout. It is added with the card's freight tax
                // code when a card is selected, and removed otherwise.
                if (IsFreightLineRequired())
                {
                    ISaleEventFreightLine freightLine = Context.CreateService<ISaleEventService>().GetNewFreightLine();
                    DataRecord.MakeFreightLine(freightLine);
                    if (currentCardId != null)
                    {
                        var taxCodeId = SelectedCard.SellingDetails.FreightTaxCodeId;
                        CheckAndDefaultFreightTaxCode(taxCodeId, DataRecord);
                    }
                }
                else
                {
                    DataRecord.RemoveFreightLine();
                }
            }

            return true;
        }

        public override decimal GetSaleAmount()
        {
            // Reads the record directly, so this needs a loaded record.
            return DataRecord.Amount.Value;
        }

        public override decimal GetSaleBalanceDue()
        {
            return DataRecord.BalanceDue; // amount - AmountPaid
        }

        public override IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults(); // validation on objects
        }

        /// <summary>
        /// Returns the non-header account named by the InvoiceAssetAccount default setting, or null
        /// when the lookup data is unavailable, the setting has no account, or that account is not
        /// found. First throws if the setting itself is missing.
        /// </summary>
        private IAccountLookup GetDefaultAssetAccount()
        {
            IEnumerable<IAccountLookup> accounts;
            if (Context.TryGetLookupData(out accounts))
            {
                var defaultAssetAccountSetting = Context
                    .DefaultAccounts
                    .First(accountSetting => accountSetting.SettingType == DefaultAccountSettingType.InvoiceAssetAccount);
                if (defaultAssetAccountSetting.AccountId != null)
                {
                    var assetAccount =
                        accounts.FirstOrDefault(
                            a => !a.IsHeader && a.Id == defaultAssetAccountSetting.AccountId.Value);

                    if (assetAccount != null)
                    {
                        return assetAccount;
                    }
                }
            }

            return null;
        }

        public override IUIEnterSalesLineBase AddNewItemLine()
        {
            // The new item line is appended at the end and is not placed next to the current row.
            IUIEnterSalesLineBase dataRecordLine = GetNewItemLine();

            if (dataRecordLine != null)
            {
                DataRecord.Lines.Add(dataRecordLine as UISaleEventLineBase);
            }

            return dataRecordLine;
        }

        public override void LoadTemplateAsNewSales()
        {
            base.LoadTemplateAsNewSales();

            // A template without a real date gets the current client time.
            if (DataRecord.DateOccurred <= DateTime.MinValue)
            {
                DataRecord.DateOccurred = DateUtility.NowForClient();
            }

            // Surcharge removal runs after the base has loaded the template's values.
            RbaSurchargeRemovalHelper.ApplySurchargeRemovalIfRequired(DataRecord.BusinessObject);
        }

        public override object[] GetRecapParameters()
        {
            // When something is paid today, the recap also gets the receive-payment event that the
            // save would create. Otherwise the base parameters are used.
            if (DataRecord.PaidTodayProxy != 0)
            {
                return new object[] { this.GetDataRecord(), this.CreateReceivePaymentEvent(DataRecord.BusinessObject, DataRecord.PaidToday, DataRecord.PaidTodayForeign, DataRecord.PaymentDetails.BusinessObject, string.Empty) };
            }

            return base.GetRecapParameters();
        }

        public override void SetDocumentAction(DocumentAction documentAction, int saleId)
        {
            // When only a back order was created and its id is known, the action applies to that
            // order and saleId is ignored.
            if (IsOnlyBackOrderCreated && _savedOrderId != null)
            {
                SaleOrderEventService.UpdateDocumentAction(new[] { _savedOrderId.Value }, documentAction);
            }
            else
            {
                this.ObjectService.UpdateDocumentAction(new[] { saleId }, documentAction);
            }
        }

        public override FormInvoiceStatus FormInvoiceStatus => IsOnlyBackOrderCreated ? Huxley.RF.API.FormTemplates.Parameters.Invoices.FormInvoiceStatus.BackOrder : Huxley.RF.API.FormTemplates.Parameters.Invoices.FormInvoiceStatus.Normal;

        /// <summary>
        /// After the base reset, item lines are repriced at the customer's price level for their
        /// unit count. Records without item lines, and non-customer cards, are skipped, and lines
        /// without an item keep their price.
        /// </summary>
        protected override void ResetValuesOnExistingLines(IUIEnterSales record)
        {
            base.ResetValuesOnExistingLines(record);

#pragma warning disable S4143

            var itemLines = record.GetLines().OfType<UISaleEventItemLine>().ToList();
            if (!itemLines.Any())
            {
                return;
            }

            // This cast assumes the record is a sales register. Any other type raises
            // InvalidCastException.
            if (((IUISalesRegister)record).Card.Type != CardType.Customer)
            {
                return;
            }

            var resetUnitPriceLines = itemLines.Where(line => line != null && line.Item != null).ToList();
            foreach (var resetUnitPriceLine in resetUnitPriceLines)
            {
                resetUnitPriceLine.UnitAmount = resetUnitPriceLine.Item.GetSoldItemPrice(SelectedCard.SellingDetails.PriceLevelId, (double)resetUnitPriceLine.UnitCount);
            }

#pragma warning restore S4143
        }

        /// <summary>
        /// True only for Australian online files that do not share by email and whose
        /// online-payments status is NotSupported, Pending, or NotUsed with a grace period end date
        /// set. For example, NotUsed without a grace date gives false.
        /// </summary>
        public bool ShouldShowMessageBoxForBackBook()
        {
            var registrationStatus = Context.OnlineRegistration.OnlinePaymentsRegistrationStatus;
            var shareEmail = Context.InvoiceControls.ShareEmail;
            var graceEndDate = Context.InvoiceControls.GracePeriodEndDate;

            return Context.ComplianceRegion == ComplianceRegion.Australia
                && Context.IsOnlineFile
                && !shareEmail
                && (registrationStatus == OnlinePaymentsRegistrationStatus.NotSupported ||
                    registrationStatus == OnlinePaymentsRegistrationStatus.Pending ||
                    (registrationStatus == OnlinePaymentsRegistrationStatus.NotUsed && graceEndDate.HasValue));
        }

        public void TrackingViewOnlineInvoiceEmailButtonWithSecureInvoicing(Guid? invoiceId)
        {
            TrackingSecureInvoicing(invoiceId, "AttemptToViewOnlineInvoices");
        }

        public void TrackingSendEmailAutomaticallyWithSecureInvoicing(Guid? invoiceId)
        {
            TrackingSecureInvoicing(invoiceId, "AttemptToEmailInvoiceAutomatically");
        }

        public void TrackingSendEmailModalWithSecureInvoicing(Guid? invoiceId)
        {
            TrackingSecureInvoicing(invoiceId, "AttemptToEmailSingleInvoice");
        }

        private void TrackingSecureInvoicing(Guid? invoiceId, string reference)
        {
            // The email method is Online or Local from the company preference. It is sent together
            // with the grace period end date, the reference text and the invoice id.
            var currentEmailMethod = Context.CompanyPreferences.IsOnlineEmail
                ? VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics.EmailMethods.Online
                : VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics.EmailMethods.Local;

            SecureInvoicingHelper.TrackingSecureInvoicing(currentEmailMethod, null, Context.InvoiceControls.GracePeriodEndDate, reference, invoiceId);
        }

        public void OpenUnableToEmailThisInvoiceMessageBox()
        {
            SecureInvoicingHelper.ShowUnableToDoSomeActionMessageBox(
                Languages.EnterSalesBase_SecureInvoicingMessageBox_UnableToEmailThisInvoiceTitle,
                Languages.SecureInvoicingMessageBox_UnableToEmailThisInvoice_Message,
                "emailSingleInvoiceSecureInvoicingModal",
                DialogResult.OK);
        }

        public void OpenUnableToViewInvoiceOnlineMessageBox()
        {
            SecureInvoicingHelper.ShowUnableToDoSomeActionMessageBox(
                Languages.EnterSalesBase_SecureInvoicingMessageBox_UnableToViewInvoiceOnlineTitle,
                Languages.SecureInvoicingMessageBox_UnableToViewInvoiceOnline_Message,
                "viewOnlineInvoice",
                DialogResult.OK);
        }

        /// <summary>
        /// Writes the base lifecycle id back onto the source sale, so the saved sale carries the
        /// same id that was returned.
        /// </summary>
        protected override Guid LifecycleUid()
        {
            var lifecycleUid = base.LifecycleUid();

            var sourceSale = DataRecord?.Source;
            if (sourceSale != null)
            {
                sourceSale.LifecycleUID = lifecycleUid;
            }

            return lifecycleUid;
        }

        #region Lines controller

        private UISaleEventHeaderLine GetNewHeaderLine()
        {
            return ConstructUIModel<ISaleEventHeaderLine, UISaleEventHeaderLine>(LocalService.GetNewHeaderLine());
        }

        private UISaleEventSubTotalLine GetNewSubTotalLine()
        {
            var line = ConstructUIModel<ISaleEventSubTotalLine, UISaleEventSubTotalLine>(LocalService.GetNewSubTotalLine());
            // The default description is the fixed text "Subtotal".
            line.DefaultDescription = "Subtotal";
            return line;
        }

        private UISaleEventTimeBillingLine GetNewTimeBillingLine()
        {
            return ConstructUIModel<ISaleEventTimeBillingLine, UISaleEventTimeBillingLine>(LocalService.GetNewTimeBillingLine());
        }

        private UISaleEventItemLine GetNewItemLine()
        {
            // New item lines start at the context's default location, with zero unit amount, count
            // and discount.
            ISaleEventItemLine newUIItem = LocalService.GetNewItemLine();
            newUIItem.LocationId = Context.GetDefaultLocationId();
            newUIItem.UnitAmount.Value = 0;
            newUIItem.UnitCount = 0;
            newUIItem.PercentDiscount = 0;
            return ConstructUIModel<ISaleEventItemLine, UISaleEventItemLine>(newUIItem);
        }

        /// <summary>
        /// Creates the standard line for a financial layout. Item has no case here and raises
        /// ArgumentException, so callers route Item lines through GetNewItemLine.
        /// </summary>
        private UISaleEventLineBase GetNewLine(LayoutType type)
        {
            switch (type)
            {
                case LayoutType.Misc:
                    return ConstructUIModel<ISaleEventFinancialLine, UISaleEventLine>(LocalService.GetNewMiscellaneousLine());
                case LayoutType.Professional:
                    return ConstructUIModel<ISaleEventFinancialLine, UISaleEventLine>(LocalService.GetNewProfessionalLine());
                case LayoutType.TimeBilling:
                    return ConstructUIModel<ISaleEventTimeBillingLine, UISaleEventTimeBillingLine>(LocalService.GetNewTimeBillingLine());
                case LayoutType.Service:
                    return ConstructUIModel<ISaleEventFinancialLine, UISaleEventLine>(LocalService.GetNewLine());
                default:
                    throw new ArgumentException("Invalid Sale Layout type");
            }
        }

        public override void AddSubTotalLine(object currentRow)
        {
            AddInvoiceLine(currentRow, GetNewSubTotalLine());
        }

        public override void AddHeaderLine(object currentRow)
        {
            AddInvoiceLine(currentRow, GetNewHeaderLine());
        }

        public override void AddLine(object currentRow)
        {
            UISaleEventLineBase line;
            // This uses the lines collection's layout, whereas AddNewLine uses the record's
            // EnterSalesLayoutType.
            switch (DataRecord.Lines.LayoutType)
            {
                case LayoutType.Item:
                    line = GetNewItemLine();
                    break;
                case LayoutType.TimeBilling:
                    line = GetNewTimeBillingLine();
                    break;
                default:
                    line = GetNewLine(DataRecord.Lines.LayoutType);
                    break;
            }
            AddInvoiceLine(currentRow, line);
        }

        /// <summary>
        /// With no current row the line is appended. Otherwise it is inserted above the row whose
        /// business object is the same instance, for example a current row at index 2 moves to 3
        /// and the new line takes 2.
        /// </summary>
        private void AddInvoiceLine(object currentRow, UISaleEventLineBase line)
        {
            var activeLine = currentRow as UISaleEventLineBase;
            if (activeLine == null)
            {
                DataRecord.Lines.Add(line);
                return;
            }
            var soloActiveLine = activeLine;

            int index = 0;
            for (int i = 0; i <= DataRecord.Lines.Count; i++)
            {
                if (DataRecord.Lines[i].BusinessObject == soloActiveLine.BusinessObject)
                {
                    index = i;
                    break;
                }
            }
            DataRecord.Lines.Insert(index, line);
        }

        /// <summary>
        /// Header and subtotal lines work in any layout. Standard lines follow the record's layout.
        /// Any other line type returns null and adds nothing.
        /// </summary>
        public override IUIEnterSalesLineBase AddNewLine(EnterSalesLineTypes lineType)
        {
            IUIEnterSalesLineBase line = null;

            switch (lineType)
            {
                case EnterSalesLineTypes.Header:
                    line = GetNewHeaderLine();
                    break;
                case EnterSalesLineTypes.SubTotal:
                    line = GetNewSubTotalLine();
                    break;
                case EnterSalesLineTypes.Standard:
                    switch (DataRecord.EnterSalesLayoutType)
                    {
                        case LayoutType.Item:
                            line = GetNewItemLine();
                            break;
                        case LayoutType.TimeBilling:
                            line = GetNewTimeBillingLine();
                            break;
                        default:
                            line = GetNewLine(DataRecord.EnterSalesLayoutType);
                            break;
                    }
                    break;
            }

            if (line != null)
            {
                DataRecord.Lines.Add(line as UISaleEventLineBase);
            }

            return line;
        }

        /// <summary>
        /// Maps the base tax flag straight onto the record, so it needs a loaded record.
        /// </summary>
        protected override bool IsTaxInclusive { get => DataRecord.IsTaxInclusive; set => DataRecord.IsTaxInclusive = value; }

        protected override int GetLinePosition(IUIEnterSalesLineBase line)
        {
            // Counts the lines before the first one whose business object equals the given one.
            // When none matches, the result equals the line count.
            return DataRecord.Lines.TakeWhile(item => !item.BusinessObject.Equals(line.BusinessObject)).Count();
        }

        protected override IUIEnterSalesLineBase GetLineInPosition(int position)
        {
            // Out-of-range positions give null instead of throwing.
            return (position >= 0 && position < DataRecord.Lines.Count)
                      ? (IUIEnterSalesLineBase)DataRecord.Lines[position]
                      : null;
        }

        #endregion

        /// <summary>
        /// Fills the save container for invoices only. After the base step and the CanPerformSave
        /// check it attaches fresh reset parameters, the business object, template flags, tax mode,
        /// deposit account, payment amounts and details, back orders and slips, then collects local
        /// line errors.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // only for invoice
            if (Context.SaleFormType != EnterSalesFormType.Invoice)
            {
                return;
            }

            base.SetContainerWithObjectsToProcess(container, results);

            var saleEventContainer = container as ISaleEventContainer ;
            if (saleEventContainer == null)
            {
                return;
            }

            if (!DataRecord.CanPerformSave)
            {
                return;
            }

            // Reset parameters are rebuilt now so the container can start the next new record
            // after saving.
            var action = EntityInfo_GetSaleRegisterLoadAction();
            var initParams = GetResetParameters(action);
            saleEventContainer.ResetParameters = initParams;
            // Assigned after the parameters are attached to the container. The container holds the
            // same instance, so it sees this payment id.
            initParams.LastPaymentMethodId = GetLatestPaymentId();
            saleEventContainer.SaleEvent = DataRecord.BusinessObject;
            saleEventContainer.IsInEditTemplateMode = IsInEditTemplateMode;
            saleEventContainer.UpdateTemplateOnSave = _updateTemplateOnSave;

            saleEventContainer.IsTaxInclusive = DataRecord.IsTaxInclusive;
            saleEventContainer.IsBankAccount = DataRecord.IsBankAccount;
            // Uses the same deposit-account choice as the record's IsBankAccount flag.
            saleEventContainer.AccountId = DataRecord.IsBankAccount ? _bankAccountId : _undepositedFundsAccountId;
            // True when there is no source order or the order has nothing paid in local currency.
            saleEventContainer.HasPayment = DataRecord.ConvertedFromOrder == null || DataRecord.ConvertedFromOrder.PaidToDate.Value == 0;

            saleEventContainer.PaidToday = DataRecord.PaidToday;
            saleEventContainer.PaidTodayForeign = DataRecord.PaidTodayForeign;

            if (DataRecord.Card != null)
            {
                // For example, card "Acme" and event id "00123" give the memo "Acme for 00123".
                saleEventContainer.PaymentMemo = DataRecord.Card.CardName + " for " + saleEventContainer.SaleEvent.EventId;
            }

            if (DataRecord.PaymentDetails != null)
            {
                saleEventContainer.PaymentDetails = DataRecord.PaymentDetails.BusinessObject;
            }

            saleEventContainer.UpdateCustomerPaymentDetails = DataRecord.UpdateCustomerPaymentDetails;

            SetContainerWithBackOrderItems(ref saleEventContainer);

            // Ensure activity slip transaction is only sent the first time a record is saved.
            var timeBillingLines = saleEventContainer.SaleEvent.Lines.OfType<ISaleEventTimeBillingLine>();
            // All three checks must hold: some time-billing line is still new, a slip with lines
            // is held, and this is not a reversal.
            if (timeBillingLines.Any(x => x.IsNew) && ActivitySlipTransaction != null && ActivitySlipTransaction.TransactionLines.Any() && !InReversalMode)
            {
                saleEventContainer.ActivitySlipTransactions = new List<IActivitySlipTransaction>(){ActivitySlipTransaction.BusinessObject};
            }

            // Set line validation errors. Will set errors into result.
            IUIValidatableLocal localTest = DataRecord;
            // Local line validation results are added to the caller's list, and they do not stop
            // the container from being filled.
            if (localTest != null)
            {
                results.AddRange(localTest.ValidationResultsLocal());
            }

            // The screen resets for the next entry only when it is not reversing, not forced to
            // exit on save, and not closing on record.
            Context.SaveWithReset = !InReversalMode && !MustExitOnSave && !CloseOnRecord;
        }

        protected void SetContainerWithBackOrderItems(ref ISaleEventContainer saleEventContainer)
        {
            // Only item lines with a nonzero back-order quantity are sent. When there are none,
            // ItemLines on the container is left as it was.
            var hasBackorderItems = DataRecord.Lines.OfType<UISaleEventItemLine>().Where(l => l.UnitBackOrder != 0).ToList();

            // Only set back order lines if there is any
            if (hasBackorderItems.Any())
            {
                saleEventContainer.ItemLines = new List<SaleEventItemLineObject>();
                foreach (var itemLine in hasBackorderItems)
                {
                    // Only save the back order items
                    saleEventContainer.ItemLines.Add(new SaleEventItemLineObject
                    {
                        ItemLine = itemLine.BusinessObject,
                        UnitBackOrder = itemLine.UnitBackOrder,
                        IsTaxExclusive = itemLine.IsTaxExclusive,
                        IsItemInventoried = itemLine.Item != null && itemLine.Item.IsInventoried
                    });
                }
            }
        }

        private int GetLatestPaymentId()
        {
            // New records with payment details report their own method when last-used values are
            // kept. Otherwise the session's last payment method, or 0, is used.
            if (SetLastUsedParameters && DataRecord.IsNew && DataRecord.PaymentDetails != null)
            {
                return DataRecord.PaymentDetails.PaymentMethodId;
            }

            return Context.SessionStore.GetInt(StoreKeys.LastPaymentMethodId, 0);
        }

        /// <summary>
        /// Runs after a successful save, and only for invoices. It publishes the recorded event
        /// before the base work, marks the record clean, stores last-used values, resets the screen
        /// for new entries and clears per-save state.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            // only for invoice
            if (Context.SaleFormType != EnterSalesFormType.Invoice)
            {
                return;
            }

            // Reads DataRecord.Card.Id directly, so a saved invoice is expected to have a card.
            Publish(new EnterSalesRecordedPublishEvent(DataRecord.Id, DataRecord.Card.Id));

            base.OnProcessContainerSuccess();

            DataRecord.ResetIsDirty();

            // APPMD-8926 Don't save last used parameters when we are in Edit Template Mode on Recurring Schedule card
            if (SetLastUsedParameters && !IsInEditTemplateMode)
            {
                // The value written is always LayoutType.Professional, and the record's own layout
                // is not used.
                SessionStore.SetInt(StoreKeys.LastUsedSaleLayout, (int)LayoutType.Professional);
                SessionStore.SetString(StoreKeys.SaleComment, DataRecord.Comment);
                LastUsedTaxInclusive = DataRecord.IsTaxInclusive;

                // save only if its new.
                if (EntInfo.Mode == EditMode.New)
                {
                    // The date is remembered only for new invoices, and OnAfterDataRecordCreated
                    // reads it as the default for the next one.
                    SessionStore.SetDateTime(StoreKeys.LastUsedSaleInvoiceDate, DataRecord.DateOccurred.Date);
                }
            }

            if (SetLastUsedParameters)
            {
                Context.SessionStore.SetInt(StoreKeys.LastPaymentMethodId, GetLatestPaymentId());
            }

            if (EntInfo.Mode == EditMode.New)
            {
                // Only new entries reset. Edited records stay on screen.
                ResetSaleEntry();
            }

            // Clearing _bankAccountId makes the next created record read its deposit accounts from
            // the container again.
            _bankAccountId = 0;
            _updateTemplateOnSave = false;
        }

        /// <summary>
        /// Builds the payment receipt for money paid with the invoice. It returns null when the
        /// relevant amount, foreign for foreign sales and local otherwise, is 0.
        /// </summary>
        private IReceivePaymentEvent CreateReceivePaymentEvent(ISaleEvent saleEvent, decimal amount, decimal? amountForeign, IPaymentDetails paymentDetails, string memo)
        {
            if (saleEvent.IsForeignSale ? amountForeign.GetValueOrDefault() == 0 : amount == 0)
            {
                return null;
            }

            var rpmtEvt = ReceivePaymentEventService.GetNewItem();
            var rpmtSaleEvt = ReceivePaymentEventService.GetNewSaleEventLine();
            rpmtEvt.DateOccurred = saleEvent.DateOccurred;
            rpmtEvt.CardId = saleEvent.CardId;
            rpmtEvt.CategoryId = saleEvent.CategoryId;

            if (paymentDetails != null)
            {
                // A payment method id of 0 means no banking details are attached.
                rpmtEvt.PaymentBankingDetails = paymentDetails.PaymentMethodId == 0 ? null : paymentDetails;
            }

            // For a converted order, the receipt moves the order's deposits: it uses a misc event
            // id, the payment clearing account and the fixed memo "Transfer from deposits". First
            // throws if either default account setting is missing.
            if (DataRecord.ConvertedFromOrder != null)
            {
                rpmtEvt.EventId = ObjectService.GetNextMiscEventId();
                rpmtEvt.AccountId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.InvoicePaymentClearingAccount).AccountId;
                rpmtEvt.Memo = "Transfer from deposits";

                if (saleEvent.ForeignCurrencyId.HasValue)
                {
                    rpmtSaleEvt.GainLossAccountId = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.ExchangeRateGainLossAccount).AccountId;
                    // For example, 110 paid towards the order in local currency, an amount of 100
                    // and a migrated gain/loss of 2 give 110 − 100 − 2 = 8.
                    rpmtSaleEvt.GainLossAmount = Container.TotalPaymentTowardsOrderInLocal - amount - Container.MigratedGainLoss;
                    rpmtEvt.ForeignCurrencyId = saleEvent.ForeignCurrencyId;
                    rpmtEvt.ForeignCurrencyCode = saleEvent.ForeignCurrencyCode;
                    // The rate is foreign amount over local total, rounded to 8 places, for
                    // example 150 / 100 = 1.5. A null result gives 1.
                    rpmtEvt.CurrencyExchangeRate = RoundingUtility.Round((amountForeign / Container.TotalPaymentTowardsOrderInLocal) ?? 1, 8);
                    // The line amount is replaced by the local order total less the discount
                    // lines. The gain/loss above was already computed with the original amount.
                    amount = Container.TotalPaymentTowardsOrderInLocal.GetValueOrDefault() - Container.DiscountLinesTotal.GetValueOrDefault() ;
                }
            }
            else
            {
                rpmtEvt.EventId = null;
                // An ordinary payment has no preset event id and posts to the chosen bank or
                // undeposited account.
                rpmtEvt.AccountId = DataRecord.IsBankAccount ? _bankAccountId : _undepositedFundsAccountId;
                rpmtEvt.Memo = memo;
            }

            rpmtSaleEvt.SaleEventId = saleEvent.Id;
            rpmtSaleEvt.AccountId = saleEvent.AccountId;
            rpmtSaleEvt.Amount.Value = amount;

            if (saleEvent.IsForeignSale)
            {
                rpmtSaleEvt.AmountForeign = amountForeign.GetValueOrDefault();
            }

            rpmtEvt.Lines.Add(rpmtSaleEvt);

            return rpmtEvt;
        }

        /// <summary>
        /// Resolved on first access and reused afterwards.
        /// </summary>
        private IReceivePaymentEventService ReceivePaymentEventService =>
            _receivePaymentEventService ?? (_receivePaymentEventService = Context.CreateService<IReceivePaymentEventService>());

        public override bool HasBackOrderLink
        {
            get
            {
                // A back-order link counts only while the linked order is Pending.
                var saleOrder = this.GetLinkWithOrder();
                return saleOrder != null && saleOrder.Status == SaleOrderStatus.Pending;
            }
        }

        public bool HasBackOrderInLine()
        {
            return (DataRecord.Lines.OfType<UISaleEventItemLine>().Any(l => l.Item != null && l.UnitBackOrder != 0));
        }

        public ISaleOrder GetLinkWithOrder()
        {
            // Products with code PayrollFM never have linked orders.
            if (Context.ProductProfile.ProductCode == ProductCode.PayrollFM)
            {
                return null;
            }

            var container = GetContainerObject<ISaleEventContainer>();
            if (container != null)
            {
                // When a container exists, its order is returned even if it is null, and the
                // service is asked only when there is no container.
                return container.SaleOrdersByBackOrder;
            }

            return SaleOrderEventService.GetSaleOrdersByBackOrderSaleEventId(DataRecord.Id);
        }

        public bool IsOnlyBackOrderCreated { get; private set; }

        /// <summary>
        /// Both services are resolved through CreateService on every access and are not stored.
        /// </summary>
        private ISaleOrderService SaleOrderEventService => Context.CreateService<ISaleOrderService>();

        private IPresentationSalesService PresentationSalesService => Context.CreateService<IPresentationSalesService>();

        public bool IsNegativeInventory(out IEnumerable<IBackOrderListSummary> backOrderList)
        {
            backOrderList = Enumerable.Empty<IBackOrderListSummary>();

            // Only item layouts outside template editing are checked. Otherwise the result is
            // false with an empty list.
            if (IsInEditTemplateMode || GetCurrentLayoutType() != LayoutType.Item)
            {
                return false;
            }

            var service = Context.CreateService<ISaleContainerService>();
            var container = GenerateSaleEventItemList();
            return service.IsNegativeInventory(DataRecord.Id, DataRecord.IsNew, container, out backOrderList);
        }

        public IEnumerable<IBackOrderListSummary> GetBuildBuyOrBackOrderList()
        {
            // Returns an empty list only when both conditions hold. An item layout in template
            // mode, or any non-template layout, still queries the service.
            if (IsInEditTemplateMode && GetCurrentLayoutType() != LayoutType.Item)
            {
                return Enumerable.Empty<IBackOrderListSummary>();
            }

            var service = Context.CreateService<ISaleContainerService>();
            var container = GenerateSaleEventItemList();
            return service.GetBuildBuyOrBackOrderList(DataRecord.Id, DataRecord.IsNew, container);
        }

        public List<SaleEventItemLineObject> GenerateSaleEventItemList()
        {
            // Sends every item line, not only back-ordered ones, with its location business object
            // or null.
            var container = new List<SaleEventItemLineObject>();
            foreach (var itemLine in DataRecord.Lines.OfType<UISaleEventItemLine>())
            {
                var itemLineObject = new SaleEventItemLineObject
                {
                    ItemLine = itemLine.BusinessObject,
                    UnitBackOrder = itemLine.UnitBackOrder,
                    IsItemInventoried = itemLine.Item != null && itemLine.Item.IsInventoried,
                    Location = itemLine.Location == null ? null : itemLine.Location.BusinessObject
                };
                container.Add(itemLineObject);
            }
            return container;
        }

        /// <summary>
        /// For each item marked BackOrder, moves quantity from sold units to back-ordered units
        /// across the matching item and location lines, starting from the last line. Lines with no
        /// positive units are skipped.
        /// </summary>
        public void PerformBackOrderThis(IList<IBackOrderListSummary> list)
        {
            //It is a flag for "Back order this"
            foreach (var backOrder in list.Where(l => l.Action == BackOrderListAction.BackOrder))
            {
                var lines = DataRecord.Lines.OfType<UISaleEventItemLine>().Where(
                     l => l.BusinessObject.ItemId == backOrder.ItemId &&
                          l.BusinessObject.LocationId == backOrder.LocationId).Reverse().ToList();

                // The quantity is in stock units and is divided by SellRatio to get selling units.
                // For example, 12 / 2 gives 6. With lines of 4 and then 5 (from the bottom), the
                // first becomes 0 sold and 4 back-ordered, and the next becomes 3 sold and 2
                // back-ordered.
                decimal backOrderSellUnitCount = backOrder.Quantity / backOrder.SellRatio;
                foreach (var itemLine in lines)
                {
                    if (itemLine.UnitCount > 0)
                    {
                        //if backOrderSellUnitCount can pay all of itemLine.UnitCount
                        if (backOrderSellUnitCount >= itemLine.UnitCount)
                        {
                            backOrderSellUnitCount = backOrderSellUnitCount - itemLine.UnitCount;
                            itemLine.UnitBackOrder = itemLine.UnitBackOrder + itemLine.UnitCount;
                            itemLine.UnitCount = 0;
                        }
                        else
                        {
                            itemLine.UnitBackOrder = itemLine.UnitBackOrder + backOrderSellUnitCount;
                            itemLine.UnitCount = itemLine.UnitCount - backOrderSellUnitCount;
                            backOrderSellUnitCount = 0;
                        }

                        // Stops once the quantity is used up. Any excess beyond the lines' units
                        // is dropped.
                        if (backOrderSellUnitCount == 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        public IList<IBuildOrBuySummary> GetBuildThisList(IList<IBackOrderListSummary> list)
        {
            // It is a flag of "Build this"
            var itemObjects = list.Where(l => l.Action == BackOrderListAction.Build);
            IList<IBuildOrBuySummary> buildThisList = new List<IBuildOrBuySummary>();
            // Build requests use the full quantity.
            itemObjects.ForEach(line => buildThisList.Add(PresentationSalesService.GetBuildOrBuySummary(line.ItemId, line.LocationId, line.Quantity)));
            return buildThisList;
        }

        public IList<IBuildOrBuySummary> GetBuyThisList(IList<IBackOrderListSummary> list)
        {
            // It is a flag of "Buy this"
            var itemObjects = list.Where(l => l.Action == BackOrderListAction.Buy);
            IList<IBuildOrBuySummary> buyThisList = new List<IBuildOrBuySummary>();
            // Buy requests divide the quantity by BuyRatio, for example 12 / 3 = 4.
            itemObjects.ForEach(line => buyThisList.Add(PresentationSalesService.GetBuildOrBuySummary(line.ItemId, line.LocationId, line.Quantity / line.BuyRatio)));
            return buyThisList;
        }

        #region For HybridLayout

        /// <summary>
        /// False when the company does not use hybrid layouts or no record exists. Otherwise it is
        /// true when item lines, or time-billing lines, sit together with plain financial lines.
        /// The result is cached on first evaluation.
        /// </summary>
        public override bool IsHybridLayout
        {
            get
            {
                if (!Context.CompanyPreferences.UseHybridLayout)
                {
                    return false;
                }

                IUIEnterSales record = DataRecord;

                if (record == null)
                {
                    return false;
                }

                if (!_isHybridLayout.HasValue)
                {
                    var lines = record.GetLines();
                    // && binds tighter than ||, so this reads as (item and plain) or (time billing
                    // and plain).
                    var hybrid = lines.Any(x => x is UISaleEventItemLine)
                                 && lines.Any(x => x is UISaleEventLine)
                                 || lines.Any(x => x is UISaleEventTimeBillingLine)
                                 && lines.Any(x => x is UISaleEventLine);

                    _isHybridLayout = hybrid;
                }

                return _isHybridLayout.Value;
            }
        }

        #endregion For HybridLayout

        #region EventId

        /// <summary>
        /// Returns the cached id, or reads the container's next id, or asks the service. The result
        /// is cached until something else overwrites it.
        /// </summary>
        public override string EventIdRead => _lastEventIdRead ?? (_lastEventIdRead = GetNextEventIdFromContainer() ?? GetNextEventIdFromService());

        private string GetNextEventIdFromContainer(LayoutType currentLayout)
        {
            var container = GetContainerObject<ISaleEventContainer>();
            if (container == null)
            {
                return null;
            }

            // Misc layouts use the misc sequence. A blank id becomes null so callers fall back to
            // the service.
            var id = currentLayout == LayoutType.Misc ? container.NextMiscSaleEventId : container.NextSaleEventId;
            return !string.IsNullOrWhiteSpace(id) ? id : null;
        }

        private string GetNextEventIdFromContainer()
        {
            return GetNextEventIdFromContainer(GetCurrentLayoutType());
        }

        private string GetNextEventIdFromService(LayoutType currentLayout)
        {
            return currentLayout == LayoutType.Misc ? ObjectService.GetNextMiscEventId() : ObjectService.GetNextEventId();
        }

        private string GetNextEventIdFromService()
        {
            return GetNextEventIdFromService(GetCurrentLayoutType());
        }

        /// <summary>
        /// Callers set this to false to stop a save from updating session last-used values.
        /// </summary>
        public bool SetLastUsedParameters
        {
            get => _setLastUsedParameters;
            set => _setLastUsedParameters = value;
        }

        #endregion EventId

        #region Payment schedules

        /// <summary>
        /// Payment schedules need an Australian online file, a non-Misc layout and no template
        /// editing.
        /// </summary>
        public bool IsPaymentScheduleAvailable()
        {
            return !IsInEditTemplateMode
                   && Context.IsOnlineFile
                   && ComplianceRegion == ComplianceRegion.Australia
                   && GetCurrentLayoutType() != LayoutType.Misc;
        }

        /// <summary>
        /// Beyond availability, the file needs a licence GUID, the user must not have suppressed
        /// the announcement for that GUID, and it must not have been shown already in this session.
        /// </summary>
        public bool IsPaymentScheduleAnnouncementAvailableToShow()
        {
            if (!IsPaymentScheduleAvailable())
            {
                return false;
            }

            var licenceId = Context.CompanyLicence.DataFileGuid;
            if (!licenceId.HasValue)
            {
                return false;
            }
            
            return 
                !UserSettingsStorageHelper.GetShowMessageSetting(MessageOptionType.ShowPaymentSchedulesAnnouncement, licenceId.Value.ToString())
                &&
                !Context.SessionStore.GetBoolean(StoreKeys.PaymentScheduleAnnouncementShown, false);
        }

        public void MarkPaymentScheduleAnnouncementShown()
        {
            Context.SessionStore.SetBoolean(StoreKeys.PaymentScheduleAnnouncementShown, true);
        }

        public void TryShowPaymentScheduleAnnouncement()
        {
            if (!IsPaymentScheduleAnnouncementAvailableToShow())
            {
                return;
            }

            // The announcement is marked shown before it opens, so it appears at most once per
            // session even if the modal fails.
            MarkPaymentScheduleAnnouncementShown();
            
            //We need to show announcement modal in a separate task not blocking the EnterCard thread
            var task = Task.Factory.StartNew(
                () => { Context.Presenter.ShowUIView(UIViewType.PaymentScheduleAnnouncementModal, new EntityInfo(EditMode.New)); },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Checks run in order and the first match decides. It starts hidden with add text. When
        /// schedules are available it becomes visible, and the online-payment state, discount,
        /// amount and schedule consistency then set the enabled state and the warning or error.
        /// </summary>
        public PaymentScheduleButtonState GetPaymentScheduleButtonState()
        {
            var state = new PaymentScheduleButtonState
            {
                ButtonText = Languages.PartPayment_AddPaymentScheduleButton_Text
            };

            if (!IsPaymentScheduleAvailable())
            {
                return state;
            }

            //IsVisible is always turned on if payment schedule is available.
            state.IsVisible = true;

            // The text shows edit when the business object already has schedules, and add
            // otherwise.
            state.ButtonText = DataRecord.BusinessObject.PaymentSchedules?.Any() == true
                ? Languages.PartPayment_EditPaymentScheduleButton_Text
                : Languages.PartPayment_AddPaymentScheduleButton_Text;

            //IsEnabled is not allowed if an existing invoice has been paid online.
            if (EntInfo.Mode != EditMode.New && 
                TransactionSource == TransactionSourceOption.OnlinePayment)
            {
                state.IsEnabled = false;
                return state;
            }

            // When online payments are NotUsed the button stays clickable, but the click opens the
            // online-payments-required dialog instead of the schedule wizard.
            if (Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.NotUsed)
            {
                state.IsEnabled = true;
                state.OpenOnlinePaymentsRequiredDialogOnClick = true;
                return state;
            }

            // Any other status that is not Enabled, such as Pending, shows a warning, and the
            // button stays disabled.
            if (Context.OnlineRegistration.OnlinePaymentsRegistrationStatus != OnlinePaymentsRegistrationStatus.Enabled)
            {
                state.Message = EnableOnlinePayments;
                state.MessageSeverity = Severity.Warning;
                return state;
            }

            // The invoice itself must have online payment turned on, with method 1. A null method
            // counts as 0.
            if (DataRecord.OnlinePaymentMethod.GetValueOrDefault(0) != 1)
            {
                state.Message = TurnOnOnlinePayments;
                state.MessageSeverity = Severity.Warning;
                return state;
            }

            if (HasEarlyPaymentDiscount())
            {
                state.Message = EarlyPaymentDiscountNotSupported;
                state.MessageSeverity = Severity.Warning;
                return state;
            }

            // A zero or negative total with lines present gets a warning. An empty invoice skips
            // this and is disabled by the final test.
            if (GetSaleAmount() <= 0 && GetLineCount() > 0)
            {
                state.Message = EnterInvoiceAmount;
                state.MessageSeverity = Severity.Warning;
                return state;
            }

            // Schedule errors keep the button enabled so the user can open the schedule and
            // correct it.
            if (DataRecord.HasPaymentSchedule)
            {
                if (DataRecord.CheckPaymentScheduleAmountMismatch())
                {
                    state.IsEnabled = true;
                    state.Message = Languages.PartPayment_ScheduleMustMatchInvoiceBalance_ErrorText;
                    state.MessageSeverity = Severity.Error;
                    return state;
                }
                
                if (DataRecord.CheckPaymentScheduleDueDateInvalid())
                {
                    state.IsEnabled = true;
                    state.Message = Languages.PartPayment_PaymentDatesNeedToBeUpdated_ErrorText;
                    state.MessageSeverity = Severity.Error;
                    return state;
                }
             }
            
            // Enabled only when a card is chosen and the total is positive.
            state.IsEnabled = IsCardSelected && GetSaleAmount() > 0;
            return state;
        }

        public void ShowAddPaymentScheduleOnlinePaymentsRequiredDialog()
        {
            SecureInvoicingHelper.ShowAddPaymentScheduleOnlinePaymentsRequiredDialog("addPaymentSchedulesModal");
        }

        public bool IsDisableViewOnlineInvoice()
        {
            // Only Australian files whose invoice controls do not share links have the online view
            // disabled.
            return ComplianceRegion == ComplianceRegion.Australia && !SecureInvoicingHelper.InvoiceControls.ShareLink;
        }
   
        private ISecureInvoicingHelper SecureInvoicingHelper
            => _secureInvoicingHelper ?? (_secureInvoicingHelper = new SecureInvoicingHelper(Context));
        
        /// <summary>
        /// Protected and virtual, so subclasses can supply their own identification helper.
        /// </summary>
        protected virtual IPaymentIdentificationHelper PaymentIdentificationHelper
            => _paymentIdentificationHelper ?? (_paymentIdentificationHelper = new PaymentIdentificationHelper(Context));

        #endregion Payment Schedule

        /// <summary>
        /// Any nonzero early-payment discount counts, positive or negative. A missing record or
        /// missing terms counts as none.
        /// </summary>
        public bool HasEarlyPaymentDiscount()
        {
            var discount = DataRecord?.BusinessObject?.CreditTerms?.DiscountForEarlyPayment;
            return Math.Abs(discount.GetValueOrDefault()) > 0m;
        }

        /// <summary>
        /// Payment schedules cannot coexist with an early-payment discount, so they are cleared
        /// when one is present.
        /// </summary>
        public void SyncPaymentSchedule()
        {
            if (!DataRecord.HasPaymentSchedule)
                return;

            if (HasEarlyPaymentDiscount())
            {
                DataRecord.ClearPaymentSchedules();
            }
        }
        
        public string InvoicePopeyePrivateUrl
        {
            get
            {
                // Fetched for SavedUId on first use and cached. A null or empty reply is asked for
                // again on the next read.
                if (string.IsNullOrEmpty(_invoicePopeyePrivateUrl))
                {
                    var container = Context.CreateService<ISaleEventContainerService>();
                    _invoicePopeyePrivateUrl = container.GetOnlineInvoicePrivateUrl(SavedUId);
                }

                return _invoicePopeyePrivateUrl;
            }
        }

        public string InvoicePopeyeCopyLink
        {
            get
            {
                if (string.IsNullOrEmpty(_invoicePopeyeViewInvoiceCopyLink))
                {
                    // The form name is looked up from the saved layout. A Misc layout throws at
                    // the map lookup.
                    var formName = GetDefaultFormByLayoutType(SavedLayoutType);

                    // Payment identification starts before the link request and runs alongside it.
                    // The getter waits for it before returning.
                    var task = IdentifyPaymentAsyncForCopyLink(formName);

                    var container = Context.CreateService<IPopeyeService>();
                    var copyLink = container.GetOnlineInvoiceCopyLink(new PopeyeAPIOnlineInvoiceCopyLinkInfo
                    {
                        InvoiceNumber = SavedId,
                        DefaultFormType = _mapLayoutToDefaultForm[SavedLayoutType],
                        FormName = formName
                    });

                    Task.WaitAll(task);

                    // A null reply raises CannotGetAnOnlineInvoiceLink, and nothing is cached.
                    if (copyLink == null)
                    {
                        throw new HuxleyPopeyeServiceException(ExceptionCodes.CannotGetAnOnlineInvoiceLink);
                    }

                    _invoicePopeyeViewInvoiceCopyLink = copyLink.ViewInvoiceLink;
                }

                return _invoicePopeyeViewInvoiceCopyLink;
            }
        }

        /// <summary>
        /// The activity page is the private URL plus "/activity", so it triggers the same service
        /// call and caching.
        /// </summary>
        public string InvoicePopeyeActivityUrl => InvoicePopeyePrivateUrl + "/activity";

        /// <summary>
        /// These three read the business object's payment metadata and are null when no record is
        /// loaded.
        /// </summary>
        public TransactionSourceOption? TransactionSource => DataRecord?.BusinessObject.TransactionSource;

        public int? MerchantFeeId => DataRecord?.BusinessObject.MerchantFeeId;

        public decimal? MerchantFeeAmount => DataRecord?.BusinessObject.MerchantFeeAmount;

        #region Secure Invoicing

        /// <summary>
        /// Back-book email flow, checked in order: an expired submission shows its own box, then
        /// the no-upgrade case shows the unable-to-email box, and otherwise the upgrade prompt is
        /// shown.
        /// </summary>
        public void HandleSecureInvoicingMessageBoxOnSendToEmailForBackBook()
        {
            if (SecureInvoicingHelper.ShouldShowSubmissionExpiredMessageBox())
            {
                SecureInvoicingHelper.ShowSecureInvoicingSubmissionExpiredMessageBox(
                    Languages.SecureInvoicingMessageBox_Submission_Expired_UnableToEmailInvoices_Title,
                    "emailSingleInvoiceSecureInvoicingModal");
                return;
            }

            if (SecureInvoicingHelper.ShouldShowNoNeedToUpgradeMessageBox())
            {
                OpenUnableToEmailThisInvoiceMessageBox();
                return;
            }

            SecureInvoicingHelper.ShowSecureInvoicingExpiredMessageBoxForBackBook(
                Languages.EnterSalesBase_SecureInvoicingMessageBox_UpgradeToSecureInvoicingTitle,
                "emailSingleInvoiceSecureInvoicingModal");
        }

        /// <summary>
        /// The same three-step order as the email flow, with view-online titles and the
        /// viewOnlineInvoice context key.
        /// </summary>
        public void HandleSecureInvoicingMessageBoxOnViewInvoiceOnlineForBackBook()
        {
            if (SecureInvoicingHelper.ShouldShowSubmissionExpiredMessageBox())
            {
                SecureInvoicingHelper.ShowSecureInvoicingSubmissionExpiredMessageBox(
                    Languages.SecureInvoicingMessageBox_Submission_Expired_UnableToViewInvoiceOnline_Title,
                    "viewOnlineInvoice");
                return;
            }

            if (SecureInvoicingHelper.ShouldShowNoNeedToUpgradeMessageBox())
            {
                OpenUnableToViewInvoiceOnlineMessageBox();
                return;
            }

            SecureInvoicingHelper.ShowSecureInvoicingExpiredMessageBoxForBackBook(
                Languages.EnterSales_ViewOnlineInvoice_SecureInvoicingMessageBox_Expired_Title,
                "viewOnlineInvoice");
        }

        public void HandleSecureInvoicingMessageBoxOnViewInvoiceOnlineForFrontBook()
        {
            SecureInvoicingHelper.ShowSecureInvoicingMessageBoxForFrontBook(
                Languages.SecureInvoicingMessageBox_FrontBook_ViewOnlineInvoice_Title,
                Languages.SecureInvoicingMessageBox_FrontBook_ViewOnlineInvoice_Content,
                "viewOnlineInvoice");
        }

        /// <summary>
        /// Front-book files get the single front-book box, and all others go through the back-book
        /// checks.
        /// </summary>
        public void HandleSecureInvoicingMessageBoxOnViewInvoiceOnline()
        {
            if (SecureInvoicingHelper.IsFrontBook())
            {
                HandleSecureInvoicingMessageBoxOnViewInvoiceOnlineForFrontBook();
                return;
            }

            HandleSecureInvoicingMessageBoxOnViewInvoiceOnlineForBackBook();
        }

        public bool ShouldShowMessageBoxForFrontBook()
        {
            // Front-book files that do not share by email need the message box.
            return SecureInvoicingHelper.IsFrontBook() && !SecureInvoicingHelper.InvoiceControls.ShareEmail;
        }

        public void HandleSecureInvoicingMessageBoxOnSendToEmailForFrontBook()
        {
            SecureInvoicingHelper.ShowSecureInvoicingMessageBoxForFrontBook(
                Languages.SecureInvoicingMessageBox_FrontBook_SingleEmail_Title,
                Languages.SecureInvoicingMessageBox_FrontBook_SingleEmail_Content,
                "emailSingleInvoiceSecureInvoicingModal");
        }
        
        #endregion

        /// <summary>
        /// Runs payment identification in the background. If the helper says to skip, nothing is
        /// sent. Otherwise it always sends an invoice resource for SavedId, plus a sale-type
        /// resource carrying the form name when one is given. Any exception is caught and ignored,
        /// so the task never faults.
        /// </summary>
        public Task IdentifyPaymentAsync(PaymentIdentificationOperation operation, string formName = "")
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    if (!PaymentIdentificationHelper.ShouldIdentifyPayment())
                    {
                        return Task.CompletedTask;
                    }

                    var resources = new List<IPaymentIdentificationResource>
                    {
                        new PaymentIdentificationResource
                        {
                            // Each resource gets its own new GUID string as its id.
                            ResourceId = Guid.NewGuid().ToString(),
                            ResourceType = PaymentResourceType.Invoice,
                            ContentType = ResourceContentType.CustomType,
                            RelatedRecordIds = new List<int> { SavedId }
                        }
                    };

                    if(!string.IsNullOrEmpty(formName))
                    {
                        resources.Add(new PaymentIdentificationResource
                        {
                            ResourceId = Guid.NewGuid().ToString(),
                            ResourceType = PaymentResourceType.SaleType,
                            ContentType = ResourceContentType.CustomType,
                            Content = formName,
                            RelatedRecordIds = new List<int> { SavedId }
                        });
                    }

                    var container = new PaymentIdentificationContainer
                    {
                        Operation = operation.ToString(),
                        Source = OperationSourceType.Customer,
                        Resources = resources
                    };

                    PaymentIdentificationHelper.GetPaymentIdentificationResult(container);
                }
                catch { }
                return Task.CompletedTask;
            });
        }

        private string GetDefaultFormByLayoutType(LayoutType layoutType)
        {
            var container = this.Context.CreateService<ICompanyDefaultFormContainerService>();
            // Reads the stored last-used form for the layout's default form type. Layouts missing
            // from the map, such as Misc, raise KeyNotFoundException.
            return container.GetStoredLastUsedFormsValue(_mapLayoutToDefaultForm[layoutType]);
        }

        public Task IdentifyPaymentAsyncForCopyLink(string formName = "")
        {
            // An empty form name is filled from the saved layout's last-used form.
            if (string.IsNullOrEmpty(formName))
            {
                formName = GetDefaultFormByLayoutType(SavedLayoutType);
            }

            return IdentifyPaymentAsync(PaymentIdentificationOperation.GetOnlineInvoiceViewInvoiceLink, formName);
        }

        public void StorePartialPaymentFeedback(string userChoice)
        {
            // The choice is stored per data file GUID. A missing context, licence or GUID stores
            // nothing.
            var invoiceGuid = this.Context?.CompanyLicence?.DataFileGuid;
            if (invoiceGuid.HasValue)
            {
                UserSettingsStorageHelper.SetShowMessageSetting(MessageOptionType.AllowInvoiceFeedback,
                    invoiceGuid.ToString(), userChoice);
            }
        }
    }
}
