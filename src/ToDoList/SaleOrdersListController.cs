/*
 * Backs a to-do list of sale orders: it loads the orders from the to-do context, tracks which rows
 * the user has ticked, and turns a chosen order into a saved sale invoice. With IsResetData false,
 * OnResetData records the ticked Ids before a reload and the load-completed handler re-applies
 * them afterwards. RecordOrdersAsActual builds a hidden invoice controller, checks lines for
 * missing jobs, and then hands off to SaveChanges. SaveChanges forwards save warnings and
 * decorator faults to this controller's own listeners, and it exposes the invoice controller
 * through LastAuxController and the event Id through CurrentEventId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class SaleOrdersListController : BaseControllerBusinessObject<IPresentationService,
        ISaleOrderList,UISaleOrderItem>
    {
        /// <summary>
        /// Used only by CheckJobAssigned to ask the no-job question, so tests can pass their own
        /// alert through the internal constructor.
        /// </summary>
        readonly IMessageBoxAlert _messageBoxAlert;
        /// <summary>
        /// Caches the user's answer to the no-job warning for this controller's lifetime. In a
        /// batch of three orders with unassigned jobs, only the first asks the question, and the
        /// answer applies to the other two.
        /// </summary>
        public DialogResult? JobWarningUserResponse;

        /// <summary>
        /// The setup in this body runs only through this constructor. The internal constructor sets
        /// only the alert, so it leaves TransactionCheckStates null and does not hook the load
        /// event.
        /// </summary>
        public SaleOrdersListController()
            : this(new MessageBoxAlert())
        {
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += OrdersListController_OnDataListLoadCompleted;
            TransactionCheckStates = new Dictionary<int, bool>();
            IsResetData = true;
        }

        internal SaleOrdersListController(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
        }

        /// <summary>
        /// Runs after the data list finishes loading. It re-applies saved ticks only when
        /// IsResetData is false, which matches the case in which OnResetData saved them.
        /// </summary>
        void OrdersListController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            if (!IsResetData)
            {
                RestoreCheckStates();
            }
        }

        /// <summary>
        /// Should return list of data objects
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<ISaleOrderList> GetDataObjectList()
        {
            ToDoListContext context = Context as ToDoListContext;

            return context != null ? context.GetContainerObject().SaleOrders : null;
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // Saves the current ticks before the base reset replaces DataList. Clearing first
            // matters because Dictionary.Add throws on an Id that is already present.
            if (!IsResetData)
            {
                TransactionCheckStates.Clear();
                SaveCheckStates();
            }

            base.OnResetData(repopulateOnly);
        }

        #region Accessors

        public PreferencesIfCreditLimitExceededOnSaleAction CreditLimitType
        {
            get
            {
                // With no company preferences loaded, credit limits are treated as not enforced.
                return CompanyPreferences != null ? CompanyPreferences.LimitCreditType : PreferencesIfCreditLimitExceededOnSaleAction.DontLimit;
            }
        }

        public bool WarnTransNoJobAssigned
        {
            get { return CompanyPreferences != null && CompanyPreferences.WarnTransactionNoJobAssigned; }
        }

        /// <summary>
        /// Returns null for a missing card, for a card that is not a customer, and for any
        /// exception raised while fetching or building the UI model.
        /// </summary>
        public UICustomer GetCustomer(int cardId)
        {
            try
            {
                var msg = ((IServiceCreator) Context).CreateService<ICardService>().GetItemById(cardId);
                if (msg != null && msg.Type == CardType.Customer)
                {
                    var uiObj = ConstructUIModel<ICustomer, UICustomer>(msg as ICustomer);
                    SetupUIModel(uiObj);
                    return uiObj;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool ItemLayoutFound { get; set; }

        public Dictionary<int, bool> TransactionCheckStates { get; set; }

        public bool IsResetData { get; set; }

        /// <summary>
        /// Only ticked rows are stored, so every stored value is true. A restore therefore re-ticks
        /// rows but never unticks any.
        /// </summary>
        public void SaveCheckStates()
        {
            foreach (var ci in CheckedTransactions)
            {
                TransactionCheckStates.Add(ci.Id, ci.Checked);
            }
        }

        /// <summary>
        /// Matches stored Ids against the newly loaded DataList. Ids that are no longer in the list
        /// are skipped silently.
        /// </summary>
        public void RestoreCheckStates()
        {
            if (TransactionCheckStates.Count == 0) return;

            foreach (var tci in TransactionCheckStates)
            {
                int transactionKey = tci.Key;
                UISaleOrderItem transactionItem =
                    DataList.FirstOrDefault(x => x.Id == transactionKey);
                if (transactionItem != null)
                {
                    transactionItem.Checked = tci.Value;
                }
            }
        }

        /// <summary>
        /// Lazy query over DataList. Each enumeration, including CheckedTransactionCount, re-reads
        /// the current Checked flags.
        /// </summary>
        public IEnumerable<UISaleOrderItem> CheckedTransactions
        {
            get { return DataList.Where(x => x.Checked); }
        }

        public int CheckedTransactionCount
        {
            get { return CheckedTransactions.Count(); }
        }

        /// <summary>
        /// Opens the order as a new invoice in add mode through the convert-order load action. It
        /// returns false, without saving, only when the user cancels the missing-job warning.
        /// Otherwise it saves with the given date and returns true.
        /// </summary>
        public bool RecordOrdersAsActual(UISaleOrderItem order, DateTime transactionDate)
        {
            var entityInfo = new EntityInfo(null, null, EditMode.AddMode, EnterSalesFormType.SaleInvoice, order.Id,
                null, SaleRegisterLoadAction.ConvertOrderToInvoice);
            var enterSaleInvoiceController = new EnterSalesInvoiceController();
            var enterSaleContext = new EnterSaleContext(Context) { SaleFormType = EnterSalesFormType.SaleInvoice };
            // Forwards fault notices from the hidden invoice context to this controller's context
            // while the conversion runs.
            enterSaleContext.OnDecoratorFault += enterSaleContext_OnDecoratorFault;
            enterSaleInvoiceController.InitializeController(enterSaleContext, entityInfo);
            if (!CheckJobAssigned(enterSaleInvoiceController.DataRecord))
            {
                return false;
            }
            SaveChanges(enterSaleInvoiceController, enterSaleContext, entityInfo, transactionDate);
            enterSaleContext.OnDecoratorFault -= enterSaleContext_OnDecoratorFault;
            return true;
        }

        void enterSaleContext_OnDecoratorFault(object sender, DecoratorFaultArgs e)
        {
            Context.InvokeOnDecoratorFault(e);
        }

        /// <summary>
        /// Initialises the controller only if that has not already happened, so callers may pass in
        /// a fresh controller. The date override and turning off SetLastUsedParameters happen
        /// before the save, so the batch date is what gets stored.
        /// </summary>
        internal void SaveChanges(EnterSalesInvoiceController saleInvoiceController,
            IEnterSaleContext enterSaleContext, EntityInfo entityInfo, DateTime transactionDate)
        {
            if (!saleInvoiceController.IsInitialised)
            {
                saleInvoiceController.InitializeController(enterSaleContext, entityInfo);
            }
            saleInvoiceController.DataRecord.DateOccurred = transactionDate;
            saleInvoiceController.SetLastUsedParameters = false;
              
            // Captured before saving, so it holds the event Id the invoice controller read at load
            // time.
            CurrentEventId = saleInvoiceController.EventIdRead;
            IControllerBusinessObject acctsInvoiceController = saleInvoiceController;
            // The warnings handler is removed in finally, so the invoice controller keeps no link
            // to this one even if the save throws.
            acctsInvoiceController.OnSaveWarningsHandler += SaveChanges_OnSaveWarningsHandler;
            try
            {
                acctsInvoiceController.SaveChanges(new IUIObject[] { acctsInvoiceController.GetDataRecord() });
            }
            finally
            {
                acctsInvoiceController.OnSaveWarningsHandler -= SaveChanges_OnSaveWarningsHandler;
            }
            // Set only when the save did not throw, so after a failure it still points at the
            // previous controller.
            LastAuxController = acctsInvoiceController;
        }

        public IControllerBusinessObject LastAuxController { get; internal set; }
        void SaveChanges_OnSaveWarningsHandler(IUIWarningConfirmationEventArgs wcea)
        {
            InvokeOnSaveWarningsHandler(wcea.Warnings);
        }

        /// <summary>
        /// Returns true unless four things hold: the preference is on, the event has lines, at
        /// least one sale line has no job, and the user chooses Cancel. A null event or an event
        /// with no lines always passes.
        /// </summary>
        internal bool CheckJobAssigned(Model.Facades.Events.UISaleEvent saleEvent)
        {
            if (saleEvent != null && saleEvent.Lines.Any() && WarnTransNoJobAssigned)
            {
                if(saleEvent.Lines.OfType<Model.Facades.Events.UISaleEventLine>()
                        .Where(l => l.Job == null).Any())
                {
                    // Asks only once. Later calls reuse the cached answer until
                    // JobWarningUserResponse is set back to null.
                    if (!JobWarningUserResponse.HasValue)
                    {
                        JobWarningUserResponse =
                        _messageBoxAlert.Show(MessageBoxAlertType.Question, Languages.ToDoList_NoJobAssignedText,
                            MessageBoxAlertButtons.OKCancel);
                    }
                    if (JobWarningUserResponse.Value == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public string CurrentEventId { get; internal set; }
        #endregion
    }
}
