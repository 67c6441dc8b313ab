/*
 * Drives the to-do list of recurring sales schedules: it loads the schedule items from the
 * context's container object, tracks which rows the user has checked, and hands the checked
 * schedule ids and chosen transaction date to the container for processing. After the context
 * creates a sale from a template, LastEventCreated is set, and the Saved* and layout properties
 * lazily fetch that saved sale, quote or order to drive printing, emailing and document-action
 * updates. It also decides which secure-invoicing message box to show, records email telemetry and
 * sends payment-identification requests in the background. Services and helpers are created from
 * the context on first use and cached, so Context must be set before any of them is touched.
 */
using Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Exceptions;
using VALNEVIK.Huxley.API.Services;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.EventTemplates;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Common.ArmadaConnector.FaultExceptions;
using VALNEVIK.Huxley.Common.FaultExceptions;
using VALNEVIK.Huxley.Framework.Base.Context.API;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.Requests;
using VALNEVIK.Huxley.Presentation.API.Requests.Import;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Miscellaneous;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Payments;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.PurchaseOrder;
using VALNEVIK.Huxley.ServiceModel;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Operations;
using VALNEVIK.Huxley.UI.API.ProcessingStep;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Core;
using VALNEVIK.Huxley.UI.Controllers.Facades.Entities.Transactions.TransferEvents;
using VALNEVIK.Huxley.UI.Controllers.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Controllers.Facades.UIInvoices;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.PageWithLists;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Model;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using static VALNEVIK.Huxley.UI.Resources.Languages;
using MetricsEnum = VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    /// <summary>
    /// List controller for recurring sales schedule items that also serves the sales print workflow
    /// through ISalesControllerPrint.
    /// </summary>
    public class RecurringSalesListController : BaseControllerBusinessObject<IPresentationService, IScheduleList, UIRecurringScheduleItem>, ISalesControllerPrint
    {
        private ISaleEventTemplateService _saleEventTemplateService;
        private ISaleOrderTemplateService _saleOrderTemplateService;
        private ISaleQuoteTemplateService _saleQuoteTemplateService;
        private ICreateFromTemplateActionService _actionService;
        private ICardService _cardService;

        private ISaleEventService _saleEventService;
        private ISaleOrderService _saleOrderService;
        private ISaleQuoteService _saleQuoteService;
        private ISecureInvoicingHelper _secureInvoicingHelper;
        private IPaymentIdentificationHelper _paymentIdentificationHelper;

        /// <summary>
        /// Cache of the sale, order or quote fetched for _lastEventCreated; null means it has not
        /// been fetched yet or must be fetched again.
        /// </summary>
        private object _lastEventSaved;
        private IEventCreatedFromTemplate _lastEventCreated;

        /// <summary>
        /// Loads the list on a background worker; the load-completed handler puts back check marks
        /// that OnResetData saved before the reload.
        /// </summary>
        public RecurringSalesListController()
        {
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += RecurringSalesListController_OnDataListLoadCompleted;

            TransactionCheckStates = new Dictionary<int, bool>();
            IsResetData = true;
        }

        private void RecurringSalesListController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            RestoreCheckStates();
        }

        private IToDoListContext Context => (IToDoListContext)base.Context;

        /// <summary>
        /// With no context yet the list is empty rather than null, so the base loading code always
        /// gets a sequence.
        /// </summary>
        protected override IEnumerable<IScheduleList> GetDataObjectList()
        {
            if (Context != null)
            {
                return Context.GetContainerObject().RecurringSales;
            }
            return new List<IScheduleList>();
        }

        /// <summary>
        /// Order matters: the old saved states are cleared first, then the rows checked now are
        /// saved, and only then does the base reset reload DataList. Without the clear,
        /// SaveCheckStates would hit ids already in the dictionary. RestoreCheckStates reapplies
        /// the saved states once the load completes.
        /// </summary>
        protected override void OnResetData(bool repopulateOnly)
        {
            TransactionCheckStates.Clear();
            SaveCheckStates();
            base.OnResetData(repopulateOnly);
        }

        /// <summary>
        /// Each service property below creates its service from the context on first access and
        /// reuses it afterwards through the ??= cache.
        /// </summary>
        private ICreateFromTemplateActionService ActionService => _actionService ??= Context.CreateService<ICreateFromTemplateActionService>();

        private ISaleEventTemplateService SaleEventTemplateService => _saleEventTemplateService ??= Context.CreateService<ISaleEventTemplateService>();

        private ISaleOrderTemplateService SaleOrderTemplateService => _saleOrderTemplateService ??= Context.CreateService<ISaleOrderTemplateService>();

        private ISaleQuoteTemplateService SaleQuoteTemplateService => _saleQuoteTemplateService ??= Context.CreateService<ISaleQuoteTemplateService>();

        private ISaleEventService SaleEventService => _saleEventService ??= Context.CreateService<ISaleEventService>();

        private ISaleOrderService SaleOrderService => _saleOrderService ??= Context.CreateService<ISaleOrderService>();

        private ISaleQuoteService SaleQuoteService => _saleQuoteService ??= Context.CreateService<ISaleQuoteService>();

        public ICardService CardService => _cardService ??= Context.CreateService<ICardService>();

        /// <summary>
        /// Maps a schedule item id to its check state across a data reload; filled by
        /// SaveCheckStates and read by RestoreCheckStates.
        /// </summary>
        public Dictionary<int, bool> TransactionCheckStates { get; set; }

        public bool IsResetData { get; set; }

        /// <summary>
        /// Only checked rows are enumerated, so each entry stores true. Dictionary.Add throws on an
        /// id already present, which is why OnResetData clears the dictionary first.
        /// </summary>
        public void SaveCheckStates()
        {
            foreach (var transaction in CheckedTransactions)
            {
                TransactionCheckStates.Add(transaction.Id, transaction.Checked);
            }
        }

        /// <summary>
        /// Ids that are no longer in the reloaded DataList are skipped. Rows with no saved entry
        /// keep whatever state the reload gave them.
        /// </summary>
        public void RestoreCheckStates()
        {
            if (TransactionCheckStates.Count == 0)
            {
                return;
            }

            foreach (var transactionState in TransactionCheckStates)
            {
                var transactionKey = transactionState.Key;
                var transaction = DataList.FirstOrDefault(x => x.Id == transactionKey);
                if (transaction != null)
                {
                    transaction.Checked = transactionState.Value;
                }
            }
        }

        /// <summary>
        /// Evaluated lazily, so each access rescans DataList and reflects the current check boxes.
        /// </summary>
        public IEnumerable<UIRecurringScheduleItem> CheckedTransactions => DataList.Where(x => x.Checked);

        public int CheckedTransactionCount => CheckedTransactions.Count();

        /// <summary>
        /// Returns null when the card does not exist, when it is not a customer card, or when the
        /// lookup or UI model setup throws. Callers cannot tell these cases apart.
        /// </summary>
        public UICustomer GetCustomer(int cardId)
        {
            try
            {
                var card = CardService.GetItemById(cardId);
                if (card != null && card.Type == CardType.Customer)
                {
                    var uicard = ConstructUIModel<ICustomer, UICustomer>(card as ICustomer);
                    SetupUIModel(uicard);
                    return uicard;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        public IEnumerable<IEventCreatedFromTemplate> CreatedEvents => Context.CreatedEvents;

        public IEnumerable<int> ProcessRecurringScheduleIds => Context.ProcessedRecurringTransScheduleIds;

        public IDictionary<string, ICustomEmailContent> CustomEmailContents => Context.CustomEmailContents;

        public DateTime SelectedTransactionDate { get; set; }

        /// <summary>
        /// Setting a new created event drops the cached saved sale, so the next read of
        /// LastSalesSaved fetches the document that belongs to the new event.
        /// </summary>
        public IEventCreatedFromTemplate LastEventCreated
        {
            get => _lastEventCreated;
            set
            {
                _lastEventCreated = value;
                _lastEventSaved = null;
            }
        }

        /// <summary>
        /// Picks the service by the created event's action type and fetches by SavedId, the new
        /// event's id. For any other action type the cache stays null and the fetch is tried again
        /// on every read. With no created event the result is null.
        /// </summary>
        public object LastSalesSaved
        {
            get
            {
                if (_lastEventSaved == null && LastEventCreated != null)
                {
                    switch (LastEventCreated.ActionType)
                    {
                        case ActionTemplateType.CreateSaleEventFromSaleEventTemplate:
                            _lastEventSaved = SaleEventService.GetItemById(SavedId);
                            break;
                        case ActionTemplateType.CreateSaleOrderFromSaleOrderTemplate:
                            _lastEventSaved = SaleOrderService.GetItemById(SavedId);
                            break;
                        case ActionTemplateType.CreateSaleQuoteFromSaleQuoteTemplate:
                            _lastEventSaved = SaleQuoteService.GetItemById(SavedId);
                            break;
                    }
                }

                return _lastEventSaved;
            }
        }

        /// <summary>
        /// Requires LastSalesSaved to be non-null. A saved document whose UID has no value yields
        /// Guid.Empty.
        /// </summary>
        public Guid SavedUId
        {
            get
            {
                var businessDoc = (IBusinessDocument)LastSalesSaved;
                return businessDoc.UID.HasValue ? businessDoc.UID.Value : Guid.Empty;
            }
        }

        /// <summary>
        /// Zero stands for "nothing created yet". LastSalesSaved only looks up this id after
        /// checking that LastEventCreated is set.
        /// </summary>
        public int SavedId => LastEventCreated == null ? 0 : LastEventCreated.EventId;

        /// <summary>
        /// Tries the saved document as a sale, then an order, then a quote; 0 when nothing is saved
        /// or it is none of these.
        /// </summary>
        public int SavedCardId => (LastSalesSaved as ISaleEvent)?.CardId ??
                               (LastSalesSaved as ISaleOrder)?.CardId ??
                               (LastSalesSaved as ISaleQuote)?.CardId ??
                               0;

        /// <summary>
        /// Same type order as SavedCardId, falling back to an empty string.
        /// </summary>
        public string SavedEventId => LastSalesSaved is ISaleEvent
                     ? (LastSalesSaved as ISaleEvent).EventId
                     : LastSalesSaved is ISaleOrder
                     ? (LastSalesSaved as ISaleOrder).EventId
                     : LastSalesSaved is ISaleQuote
                     ? (LastSalesSaved as ISaleQuote).EventId
                     : "";

        /// <summary>
        /// Uses the overload of GetLayoutType that matches the saved document's type. With no saved
        /// document it falls back to the Service layout.
        /// </summary>
        public LayoutType SavedLayoutType => (LastSalesSaved as ISaleEvent) is not null
                     ? GetLayoutType(LastSalesSaved as ISaleEvent)
                     : (LastSalesSaved as ISaleOrder) is not null
                     ? GetLayoutType(LastSalesSaved as ISaleOrder)
                     : (LastSalesSaved as ISaleQuote) is not null
                     ? GetLayoutType(LastSalesSaved as ISaleQuote)
                     : LayoutType.Service;

        /// <summary>
        /// Maps the template action to the form status used for printing: sale event to Invoice,
        /// order to PickingListOrPurchaseOrder, quote to Quote. Unknown actions and a missing event
        /// also give Invoice.
        /// </summary>
        public FormInvoiceStatus FormInvoiceStatus => LastEventCreated != null
                     ? LastEventCreated.ActionType switch
                     {
                         ActionTemplateType.CreateSaleEventFromSaleEventTemplate => FormInvoiceStatus.Invoice,
                         ActionTemplateType.CreateSaleOrderFromSaleOrderTemplate => FormInvoiceStatus.PickingListOrPurchaseOrder,
                         ActionTemplateType.CreateSaleQuoteFromSaleQuoteTemplate => FormInvoiceStatus.Quote,
                         _ => FormInvoiceStatus.Invoice
                     }
                     : FormInvoiceStatus.Invoice;

        /// <summary>
        /// The customer's printed form is used only when the customer's invoice layout matches the
        /// saved document's layout, compared as ints. For example, a customer set to the Item
        /// layout whose saved sale resolves to TimeBilling gets null, so no customer-specific form
        /// name is returned. A card that is not a customer also gives null.
        /// </summary>
        public string CustomerFormName => (CardService.GetItemById(SavedCardId) as ICustomer) is ICustomer customer
                ? (int)customer.SellingDetails.InvoiceLayout == (int)SavedLayoutType ? customer.SellingDetails.PrintedForm : null
                : null;

        /// <summary>
        /// Updates the document action on the service that matches the type of the last created
        /// event. Without a created event, or for another action type, nothing is updated.
        /// </summary>
        public void SetDocumentAction(DocumentAction documentAction, int saleId)
        {
            if (LastEventCreated != null)
            {
                switch (LastEventCreated.ActionType)
                {
                    case ActionTemplateType.CreateSaleEventFromSaleEventTemplate:
                        SaleEventService.UpdateDocumentAction(new List<int> { saleId }, documentAction);
                        break;
                    case ActionTemplateType.CreateSaleOrderFromSaleOrderTemplate:
                        SaleOrderService.UpdateDocumentAction(new List<int> { saleId }, documentAction);
                        break;
                    case ActionTemplateType.CreateSaleQuoteFromSaleQuoteTemplate:
                        SaleQuoteService.UpdateDocumentAction(new List<int> { saleId }, documentAction);
                        break;
                }
            }
        }

        /// <summary>
        /// An explicit "Layout" property wins and is converted with ToIntOrDefault(0) before the
        /// cast to LayoutType. Otherwise the first line that matches one of the line types decides
        /// the layout. The plain ISaleEventLine check comes last, so the more specific line types
        /// are tried first. With no lines, or none that match, the layout is Service.
        /// </summary>
        private static LayoutType GetLayoutType(ISaleEvent isale)
        {
            if (isale.Properties.ContainsKey("Layout"))
            {
                return (LayoutType)isale.Properties["Layout"].ToIntOrDefault(0);
            }

            foreach (var line in isale.Lines)
            {
                if (line is ISaleEventTimeBillingLine)
                    return LayoutType.TimeBilling;
                else if (line is ISaleEventItemLine)
                    return LayoutType.Item;
                else if (line is ISaleEventMiscellaneousLine)
                    return LayoutType.Miscellaneous;
                else if (line is ISaleEventProfessionalLine)
                    return LayoutType.Professional;
                else if (line is ISaleEventLine)
                    return LayoutType.Service;
            }
            return LayoutType.Service;
        }

        /// <summary>
        /// Same rules as the sale event overload, applied to the order line types.
        /// </summary>
        private static LayoutType GetLayoutType(ISaleOrder isale)
        {
            if (isale.Properties.ContainsKey("Layout"))
            {
                return (LayoutType)isale.Properties["Layout"].ToIntOrDefault(0);
            }

            foreach (var line in isale.Lines)
            {
                if (line is ISaleOrderTimeBillingLine)
                    return LayoutType.TimeBilling;
                else if (line is ISaleOrderItemLine)
                    return LayoutType.Item;
                else if (line is ISaleOrderMiscellaneousLine)
                    return LayoutType.Miscellaneous;
                else if (line is ISaleOrderProfessionalLine)
                    return LayoutType.Professional;
                else if (line is ISaleOrderLine)
                    return LayoutType.Service;
            }
            return LayoutType.Service;
        }

        /// <summary>
        /// Same rules as the sale event overload, applied to the quote line types.
        /// </summary>
        private static LayoutType GetLayoutType(ISaleQuote isale)
        {
            if (isale.Properties.ContainsKey("Layout"))
            {
                return (LayoutType)isale.Properties["Layout"].ToIntOrDefault(0);
            }

            foreach (var line in isale.Lines)
            {
                if (line is ISaleQuoteTimeBillingLine)
                    return LayoutType.TimeBilling;
                else if (line is ISaleQuoteItemLine)
                    return LayoutType.Item;
                else if (line is ISaleQuoteMiscellaneousLine)
                    return LayoutType.Miscellaneous;
                else if (line is ISaleQuoteProfessionalLine)
                    return LayoutType.Professional;
                else if (line is ISaleQuoteLine)
                    return LayoutType.Service;
            }
            return LayoutType.Service;
        }

        /// <summary>
        /// Both helpers are built from the context on first use and cached for the lifetime of the
        /// controller.
        /// </summary>
        private ISecureInvoicingHelper SecureInvoicingHelper => _secureInvoicingHelper ??= new SecureInvoicingHelper(Context);

        private IPaymentIdentificationHelper PaymentIdentificationHelper => _paymentIdentificationHelper ??= new PaymentIdentificationHelper(Context);

        private ICreateFromTemplateAction GetAction(int actionId)
        {
            return ActionService.GetItemById(actionId);
        }

        private ISaleEventTemplate GetSaleEventTemplate(int templateId)
        {
            return SaleEventTemplateService.GetItemById(templateId);
        }

        private ISaleOrderTemplate GetSaleOrderTemplate(int templateId)
        {
            return SaleOrderTemplateService.GetItemById(templateId);
        }

        private ISaleQuoteTemplate GetSaleQuoteTemplate(int templateId)
        {
            return SaleQuoteTemplateService.GetItemById(templateId);
        }

        /// <summary>
        /// With no company preferences loaded, credit limits trigger no action.
        /// </summary>
        public PreferencesIfCreditLimitExceededOnSaleAction CreditLimitType =>
            CompanyPreferences != null
                       ? CompanyPreferences.LimitCreditType
                       : PreferencesIfCreditLimitExceededOnSaleAction.Nothing;

        /// <summary>
        /// Miscellaneous-layout sales take their next id from a separate sequence; every other
        /// layout uses the normal event id sequence.
        /// </summary>
        public string GetEventIdRead(UISaleEvent saleEvent)
        {
            return saleEvent.EnterSalesLayoutType == LayoutType.Miscellaneous
                ? SaleEventService.GetNextMiscEventId()
                : SaleEventService.GetNextEventId();
        }

        public int? OnlinePaymentMethod => null;

        public ICustomEmailContent CustomEmailContent { get; set; }

        /// <summary>
        /// Only acts when the context is processing recurring transactions; for any other container
        /// type the base step is skipped too. The container receives the ids of the currently
        /// checked rows and the date chosen in SelectedTransactionDate.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            if (Context.ToDoContainerType != ToDoContainerType.RecurringTransactions)
            {
                return;
            }
            base.SetContainerWithObjectsToProcess(container, results);
            var todoContainer = (IToDoListContainer)container;
            todoContainer.RecurringTransactionScheduleIds = CheckedTransactions.Select(t => t.Id).ToList();
            todoContainer.RecurringTransactionDate = SelectedTransactionDate;
        }

        /// <summary>
        /// Rebuilds the pending schedule id list without tid, removing every occurrence of it.
        /// Nothing changes when there is no container or no id list.
        /// </summary>
        public void RemoveTransactionFromContainerList(int tid)
        {
            var listContainer = Context.GetContainerObject();
            if (listContainer?.RecurringTransactionScheduleIds != null)
            {
                listContainer.RecurringTransactionScheduleIds =
                    listContainer.RecurringTransactionScheduleIds.Where(sid => sid != tid).ToList();
            }
        }

        /// <summary>
        /// True only for an Australian online file without the email sharing service whose online
        /// payments registration is NotEnabled, Restricted or Failed. Any other registration
        /// status, including an enabled one, returns false.
        /// </summary>
        public bool ShouldShowSecureInvoicingMessageBox()
        {
            var dataPlatformStatus = Context.OnlineRegistration.OnlinePaymentsRegistrationStatus;
            var hasEmailService = Context.InvoiceControls.ShareEmail;

            var shouldShow = Context.ComplianceRegion == ComplianceRegion.Australia &&
                             Context.IsOnlineFile &&
                             hasEmailService == false &&
                             (dataPlatformStatus == OnlinePaymentsRegistrationStatus.NotEnabled ||
                              dataPlatformStatus == OnlinePaymentsRegistrationStatus.Restricted ||
                              dataPlatformStatus == OnlinePaymentsRegistrationStatus.Failed);
            return shouldShow;
        }

        /// <summary>
        /// Front-book files get one bulk-email message box. Back-book files go through the checks
        /// in HandleSecureInvoicingMessageBoxOnRecurringSalesForBackBook.
        /// </summary>
        public void HandleSecureInvoicingMessageBoxOnRecurringSales()
        {
            if (SecureInvoicingHelper.IsFrontBook())
            {
                HandleSecureInvoicingMessageBoxOnRecurringSalesForFrontBook();
            }
            else
            {
                HandleSecureInvoicingMessageBoxOnRecurringSalesForBackBook();
            }

        }

        /// <summary>
        /// The checks run in priority order and each shows at most one box: an expired submission
        /// first, then the "no need to upgrade" case with an OK-only dialog, and otherwise the
        /// restricted-notification box. The "recurringSalesList" string is passed to every dialog
        /// as the source.
        /// </summary>
        private void HandleSecureInvoicingMessageBoxOnRecurringSalesForBackBook()
        {
            if (SecureInvoicingHelper.ShouldShowSubmissionExpiredMessageBox())
            {
                SecureInvoicingHelper.ShowSecureInvoicingSubmissionExpiredMessageBox(
                    SecureInvoicingMessageBox_Submission_Expired_UnableToEmailInvoices_Title,
                    "recurringSalesList");
                return;
            }

            if (SecureInvoicingHelper.ShouldShowNoNeedToUpgradeMessageBox())
            {
                SecureInvoicingHelper.ShowUnableToDoSomeActionMessageBox(
                    EmailInvoices_SecureInvoicingMessageBox_UnableToEmailTheseInvoicesTitle,
                    SecureInvoicingMessageBox_UnableToEmailTheseInvoices_Message,
                    "recurringSalesList",
                    System.Windows.Forms.DialogResult.OK);
                return;
            }
            SecureInvoicingHelper.ShowSecureInvoicingExpiredMessageBoxForBackBook(
                EmailInvoices_SecureInvoicing_RestrictedNotificationDialog_Title,
                "recurringSalesList");
        }

        private void HandleSecureInvoicingMessageBoxOnRecurringSalesForFrontBook()
        {
            SecureInvoicingHelper.ShowSecureInvoicingMessageBoxForFrontBook(
                SecureInvoicingMessageBox_FrontBook_BulkEmail_Title,
                SecureInvoicingMessageBox_FrontBook_BulkEmail_Content,
                "recurringSalesList"
            );
        }

        /// <summary>
        /// The email method recorded in the telemetry comes from the company's IsOnlineEmail
        /// preference, together with the grace period end date and the invoice id, which may be
        /// null.
        /// </summary>
        public void TrackingSendEmailAutomaticallyWithSecureInvoicing(Guid? invoiceId)
        {
            var sentMethods = Context.CompanyPreferences.IsOnlineEmail
                ? MetricsEnum.EmailMethods.OnlineEmailService
                : MetricsEnum.EmailMethods.EmailServer;

            SecureInvoicingHelper.TrackingSecureInvoicing(
                sentMethods,
                null,
                Context.InvoiceControls.GracePeriodEndDate,
                "AttemptToEmailInvoiceAutomatically",
                invoiceId
            );
        }

        /// <summary>
        /// Runs on a thread-pool task and only sends a request for sale events when the payment
        /// identification helper allows it. Every request has a transaction-id resource tied to
        /// SavedId, plus a form-name resource when formName is not empty. Any exception inside the
        /// task, including one raised by reading a null LastEventCreated, is swallowed, so callers
        /// get no error from this method.
        /// </summary>
        public Task IdentifyPaymentAsync(PaymentIdentificationOperation operation, string formName = "")
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    if (!PaymentIdentificationHelper.ShouldIdentifyPayment()
                        || LastEventCreated.ActionType != ActionTemplateType.CreateSaleEventFromSaleEventTemplate)
                    {
                        return Task.CompletedTask;
                    }

                    var resources = new List<IPaymentIdentificationResource>
                    {
                        new PaymentIdentificationResource
                        {
                            // Each resource gets a fresh random id, so two calls never share
                            // resource ids.
                            ResourceId = Guid.NewGuid().ToString(),
                            ResourceType = PaymentResourceType.TransactionId,
                            ContentType = ResourceContentType.Number,
                            RelatedRecordIds = new List<int>{SavedId}
                        }
                    };

                    if (!string.IsNullOrEmpty(formName))
                    {
                        resources.Add(new PaymentIdentificationResource
                        {
                            ResourceId = Guid.NewGuid().ToString(),
                            ResourceType = PaymentResourceType.FormName,
                            ContentType = ResourceContentType.Number,
                            Content = formName,
                            RelatedRecordIds = new List<int> { SavedId }
                        });
                    }

                    // The operation enum is sent as its name string, and the source is always
                    // Desktop.
                    var request = new PaymentIdentificationContainer
                    {
                        Operation = operation.ToString(),
                        Source = OperationSourceType.Desktop,
                        Resources = resources
                    };

                    PaymentIdentificationHelper.GetPaymentIdentificationResult(request);
                }
                catch
                {
                    // ignore any error because it's not a critical logic in sales list.
                }

                return Task.CompletedTask;
            });
        }
    }
}
