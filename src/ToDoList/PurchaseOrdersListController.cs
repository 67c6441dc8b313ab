using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using System.Transactions;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using Entities = VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class PurchaseOrdersListController : BaseControllerBusinessObject<IPresentationService, IPurchaseOrderList, UIPurchaseOrderItem>
    {
        private readonly IMessageBoxAlert _messageBoxAlert;

        /// <summary>
        /// Runs the internal constructor first, which only stores the alert; using that constructor
        /// alone skips this setup and leaves TransactionCheckStates null.
        /// </summary>
        public PurchaseOrdersListController()
            : this(new MessageBoxAlert())
        {
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += OrdersListController_OnDataListLoadCompleted;
            TransactionCheckStates = new Dictionary<int, bool>();
            IsResetData = true;
        }

        internal PurchaseOrdersListController(IMessageBoxAlert messageBoxAlert)
        {
            _messageBoxAlert = messageBoxAlert;
        }

        public IEnumerable<UIPurchaseOrderItem> CheckedTransactions
        {
            get
            {
                // Lazy, so each enumeration reflects the rows' current Checked values.
                return DataList.Where(x => x.Checked);
            }
        }

        public Dictionary<int, bool> TransactionCheckStates { get; set; }

        public bool WarnTransNoJobAssigned
        {
            get
            {
                // False while company preferences are not loaded.
                return CompanyPreferences != null && CompanyPreferences.WarnTransactionNoJobAssigned;
            }
        }

        public bool IsResetData { get; set; }

        public bool ItemLayoutFound { get; set; }

        /// <summary>
        /// Holds the Event Id of the last saved result.
        /// </summary>
        public String CurrentEventId { get; internal set; }

        /// <summary>
        /// Holds the last Aux used.
        /// </summary>
        public IControllerBusinessObject LastAuxController { get; internal set; }

        /// <summary>
        /// Must be supplied supplier Id - not purchase order id
        /// </summary>
        public UISupplier GetSupplier(int cardId)
        {
            // Returns null when the card is not found or is not a supplier, so a purchase order Id
            // gives a wrong or null result.
            var recordToCreateFrom = Context.CreateService<ICardService>(false).GetItemById(cardId);

            if (recordToCreateFrom == null || recordToCreateFrom.Type != Entities.CardType.Supplier)
                return null;

            var supplier = ConstructUIModel<Entities.ISupplier, UISupplier>(recordToCreateFrom as Entities.ISupplier);
            SetupUIModel(supplier);
            return supplier;
        }

        private void OrdersListController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            if (IsResetData) 
                return;

            RestoreCheckStates();
        }

        public void RestoreCheckStates()
        {
            // No method here fills TransactionCheckStates; its entries come from whoever sets or
            // fills the public property.
            foreach (KeyValuePair<int, bool> transaction in TransactionCheckStates)
            {
                int transactionKey = transaction.Key;

                // Rows are matched by Id; saved Ids missing from the reloaded list are skipped.
                UIPurchaseOrderItem item = DataList.FirstOrDefault(x => x.Id == transactionKey);

                if (item != null)
                    item.Checked = transaction.Value;
            }
        }

        public bool RecordOrderAsBill(UIPurchaseOrderItem order, DateTime transactionDate)
        {

            // A null order reports failure without building a bill.
            if (order == null)
            {
                return false;
            }

            // Carries the order Id and the ChangeOrderToBill load action so the bill controller
            // loads its record from the order.
            var entityInfo = new EntityInfo(null, null, EditMode.New, EnterPurchasesFormType.Bill, order.Id, null, PurchaseRegisterLoadAction.ChangeOrderToBill);
            var purchaseBillController = new EnterPurchasesBillController();

            var purchaseBillContext = new EnterPurchaseContext(Context) { FormType = EnterPurchasesFormType.Bill };
            purchaseBillContext.OnDecoratorFault += purchaseBillContext_OnDecoratorFault;
            purchaseBillController.InitializeController(purchaseBillContext, entityInfo);


            // A cancelled job warning stops before anything is saved and reports false.
            if (CheckJobAssigned(purchaseBillController.DataRecord) == false)
            {
                return false;
            }
                         
            SaveChanges(purchaseBillController, purchaseBillContext, entityInfo, transactionDate);
            purchaseBillContext.OnDecoratorFault -= purchaseBillContext_OnDecoratorFault;

            return true;
        }

        void purchaseBillContext_OnDecoratorFault(object sender, DecoratorFaultArgs e)
        {
            Context.InvokeOnDecoratorFault(e);
        }

        internal void SaveChanges(EnterPurchasesBillController purchaseBillController, IEnterPurchaseContext enterPurchaseContext, EntityInfo entityInfo, DateTime transactionDate)
        {
            // Initialises only if the caller has not, so RecordOrderAsBill's already-initialised
            // controller is reused.
            if (purchaseBillController.IsInitialised == false) purchaseBillController.InitializeController(enterPurchaseContext, entityInfo);
            purchaseBillController.DataRecord.DateOccurred = transactionDate;
            purchaseBillController.SetLastUsedParameters = false;
            // Read before the save, from the bill controller's EventIdRead.
            CurrentEventId = purchaseBillController.EventIdRead;
            IControllerBusinessObject auxControllerSave = purchaseBillController;

            // Save warnings are relayed to this controller's listeners only for this save; the
            // finally block detaches the handler even when the save throws.
            auxControllerSave.OnSaveWarningsHandler += SaveChanges_OnSaveWarningsHandler;
            try
            {
                auxControllerSave.SaveChanges(auxControllerSave.GetDataRecord());
            }
            finally
            {
                auxControllerSave.OnSaveWarningsHandler -= SaveChanges_OnSaveWarningsHandler;
            }

            // Kept so callers can inspect the bill controller used by the last save.
            LastAuxController = auxControllerSave;
        }

        void SaveChanges_OnSaveWarningsHandler(IUIWarningConfirmationEventArgs wcea)
        {
            InvokeOnSaveWarningsHandler(wcea.Warnings);
        }

        internal bool CheckJobAssigned(UIPurchaseEvent purchaseEvent)
        {
            // Warns only when the record has lines and the company preference asks for it.
            if (purchaseEvent != null && purchaseEvent.Lines.Any() && WarnTransNoJobAssigned)
            {
                if (purchaseEvent.Lines.OfType<UIPurchaseEventLine>().Any(l => l.Job == null))
                {
                    // The first answer is cached, so checking several orders shows one prompt; set
                    // the field back to null to ask again.
                    if (JobWarningUserResponse == null)
                    {
                        JobWarningUserResponse = _messageBoxAlert.Show(MessageBoxAlertType.YesNo, Languages.ToDoList_NoJobAssignedText, MessageBoxAlertButtons.OkCancel);
                    }

                    // Only Cancel blocks the save; any other answer lets it go ahead.
                    if (JobWarningUserResponse == DialogResult.Cancel)
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Null means the user has not been asked yet.
        /// </summary>
        public DialogResult? JobWarningUserResponse;

        protected override IEnumerable<IPurchaseOrderList> GetDataObjectList()
        {
            return ((ToDoListContext)Context).GetContainerObject().PurchaseOrders;
        }
    }
}
