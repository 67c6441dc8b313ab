/*
 * Backs a to-do list of stock alerts: it loads the alerts from the to-do context, keeps ticked
 * rows across reloads, and turns the ticked items into either a purchase order or an auto-build.
 * OrderBuildItem lets the first item's IsOrder and IsBuild flags, plus the createOrder flag,
 * choose a purchase-order controller or a build controller. It then saves through a hidden
 * controller whose warnings and decorator faults are passed on to this controller's listeners. The
 * tick save and restore pair works as in the sale-orders list: states are saved in OnResetData and
 * restored on load completion, in both cases only when IsResetData is false. The inventory service
 * used to fetch build components is created lazily and then reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.InventoryItems;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
    public class StockAlertsListController : BaseControllerBusinessObject<IPresentationService,
        IStockAlertList,UIStockAlertItem>
    {
        /// <summary>
        /// Backing field for PresentationInventoryService. It stays null until the first build
        /// request.
        /// </summary>
        IPresentationInventoryService _presentationInventoryService;

        /// <summary>
        /// Runs in order: a background load, a hook to restore ticks after load, an empty tick
        /// store, and reset mode on by default, so no ticks are kept until IsResetData is set to
        /// false.
        /// </summary>
        public StockAlertsListController()
        {
            LoadDataOnBackgroundWorker = true;
            OnDataListLoadCompleted += StockAlertsListController_OnDataListLoadCompleted;
            TransactionCheckStates = new Dictionary<int, bool>();
            IsResetData = true;
        }

        /// <summary>
        /// Restores ticks only when IsResetData is false, which is the same condition under which
        /// OnResetData saved them.
        /// </summary>
        void StockAlertsListController_OnDataListLoadCompleted(object sender, EventArgs e)
        {
            if (!IsResetData)
            {
                RestoreCheckStates();
            }
        }

        public bool IsResetData { get; set; }

        /// <summary>
        /// Returns false when no company preferences are loaded. Otherwise it is the inverse of
        /// ChangeableTransactions.
        /// </summary>
        public bool TransactionsCantBeChanged
        {
            get
            {
                var result = false;
                if (CompanyPreferences != null)
                {
                    result = !CompanyPreferences.ChangeableTransactions;
                }
                return result;
            }
        }
        public IEnumerable<UIStockAlertItem> CheckedTransactions
        {
            get { return DataList.Where(x => x.Checked); }
        }

        public int CheckedTransactionCount
        {
            get { return CheckedTransactions.Count(); }
        }

        /// <summary>
        /// True when any ticked alert can be both ordered and built, meaning the createOrder flag
        /// of OrderBuildItem will decide which path is taken.
        /// </summary>
        public bool HaveCheckedTransactionToOrderAndBuild
        {
            get
            {
               return CheckedTransactions.Any(sa => sa.IsOrder && sa.IsBuild);

            }
        }

        /// <summary>
        /// Builds the supplier UI model from the business object on the order's card. A card that
        /// is not an ISupplier gives a null business object to ConstructUIModel.
        /// </summary>
        public UISupplier GetSupplier(UIPurchaseOrder purchaseOrder)
        {
            var uiSupplier = ConstructUIModel<ISupplier, UISupplier>(purchaseOrder.CardEntity.BusinessObject as ISupplier);
            SetupUIModel(uiSupplier);
            return uiSupplier;
        }

        /// <summary>
        /// Order or build a stock alert item.
        /// Based on the stock alert item values it'll either be an order, build or combination of either
        /// </summary>
        /// <param name="stockAlertItems"></param>
        /// <param name="transactionDate"></param>
        /// <param name="createOrder"></param>
        /// <returns></returns>
        public bool OrderBuildItem(IEnumerable<UIStockAlertItem> stockAlertItems, DateTime transactionDate, bool createOrder)
        {
            // Holds whichever hidden controller the first item's flags select. It stays null when
            // the list is null or the first item is neither an order nor a build.
            IControllerBusinessObject acctsInvoiceController = null;
            IUIContext auxContext = null;

            if (stockAlertItems != null)
            {
                // Only the first item picks the path. An empty sequence makes First throw
                // InvalidOperationException.
                var stockAlertItem = stockAlertItems.First();
                // The order path is taken for an order-only item, or for an item that is both
                // order and build when createOrder is true. For example, IsOrder true, IsBuild
                // true and createOrder false fall through to the build branch below.
                if ((stockAlertItem.IsOrder && !stockAlertItem.IsBuild) || ((stockAlertItem.IsOrder && stockAlertItem.IsBuild) && createOrder))
                {
                    // The purchase order is seeded from the first item's Id, but the Id list
                    // carries every item in stockAlertItems, so all of them can end up on one
                    // order.
                    var entityInfo = new EntityInfo(null, null, EditMode.AddMode, EnterPurchasesFormType.PurchaseOrder, stockAlertItem.Id,
                        null, PurchaseRegisterLoadAction.CreateOrderFromInventoryItem, stockAlertItems.Select(i => i.Id).ToList());
                    var enterPurchaseOrderController = new EnterPurchasesOrderController();
                    auxContext = new EnterPurchaseContext(Context) { FormType = EnterPurchasesFormType.PurchaseOrder };
                    enterPurchaseOrderController.InitializeController(auxContext, entityInfo);
                    enterPurchaseOrderController.DataRecord.DateOccurred = transactionDate;
                    // Card defaults and address are filled in after the date is set. Last-used
                    // parameters are turned off so the batch does not overwrite saved preferences.
                    enterPurchaseOrderController.SetDefaultValuesForCard();
                    enterPurchaseOrderController.SetDefaultAddress();
                    enterPurchaseOrderController.SetLastUsedParameters = false;
                    acctsInvoiceController = enterPurchaseOrderController;
                }
                // The build path only uses the first item's component summary. Any other items in
                // the sequence are ignored here.
                if ((!stockAlertItem.IsOrder && stockAlertItem.IsBuild) || ((stockAlertItem.IsOrder && stockAlertItem.IsBuild) && !createOrder))
                {
                    //Build Item
                    var entityInfo = new EntityInfo(
                        typeof(IAutoBuildItemComponent),
                        null,
                        EditMode.AddMode,
                         GetAutoBuildItemComponentList(stockAlertItem));

                    var buildItemController = new BuildItemController();
                    auxContext = new UIContext(Context);
                    buildItemController.InitializeController(auxContext, entityInfo);
                    buildItemController.DataRecord.DateOccurred = transactionDate;
                    buildItemController.SetupAutoBuildItem();
                    acctsInvoiceController = buildItemController;
                }
            }

            // With no controller chosen, nothing is saved, LastAuxController becomes null, and the
            // method still returns true.
            if (acctsInvoiceController != null)
            {
                auxContext.OnDecoratorFault += auxContext_OnDecoratorFault;
                acctsInvoiceController.OnSaveWarningsHandler += SaveChanges_OnSaveWarningsHandler;
                try
                {
                    acctsInvoiceController.SaveChanges(new IUIObject[] { acctsInvoiceController.GetDataRecord() });
                }
                catch (HuxleyUIValidationException ex)
                {
                    if (ex.ValidationResults.Any())
                    {
                        // Only build records are adjusted. Purchase-order validation errors are
                        // rethrown unchanged.
                        if(acctsInvoiceController.GetDataRecord() is UIBuildItem buildItemRecord)
                        {
                            // Prefers the first Error-severity result and falls back to the first
                            // result of any severity. For example, with a Warning followed by an
                            // Error, the Error is used.
                            var validationResults = ex.ValidationResults.FirstOrDefault(vr => vr.Severity == VALNEVIK.Huxley.API.Core.Validation.Severity.Error) ?? ex.ValidationResults.ElementAt(0);

                            if (validationResults.UIObject is UIBuildItemLine modifiedItem && validationResults.Parameters != null)
                            {
                                // Finds the build line for the same item so that the message can
                                // show that line's item number. First throws if no line has that
                                // ItemId.
                                var buildItemLines = buildItemRecord.UIBuildItemLineList.First(line => line.ItemId == modifiedItem.ItemId);
                                if (buildItemLines != null && buildItemLines.ItemLookup != null)
                                {
                                    // Replaces the first message parameter in place. Because the
                                    // same exception object is rethrown, the caller sees the item
                                    // number.
                                    validationResults.Parameters[0] = buildItemLines.ItemLookup.ItemNumber;
                                }
                            }
                        }
                    }
                    // Rethrows with the original stack. The finally block below still unhooks both
                    // handlers.
                    throw;
                }
                finally
                {
                    acctsInvoiceController.OnSaveWarningsHandler -= SaveChanges_OnSaveWarningsHandler;
                    auxContext.OnDecoratorFault -= auxContext_OnDecoratorFault;
                }
            }
            // Reached only when no exception escaped, so it records the controller that just
            // saved, or null.
            LastAuxController = acctsInvoiceController;
            return true;//Saved successfully
        }

        void auxContext_OnDecoratorFault(object sender, DecoratorFaultArgs e)
        {
            Context.InvokeOnDecoratorFault(e);
        }

        public IControllerBusinessObject LastAuxController { get; internal set; }
        void SaveChanges_OnSaveWarningsHandler(IUIWarningConfirmationEventArgs wcea)
        {
            InvokeOnSaveWarningsHandler(wcea.Warnings);
        }

        #region Methods to Save/Restore Transaction Check States
        Dictionary<int, bool> TransactionCheckStates { get; set; }

        /// <summary>
        /// Stores only ticked rows, so a restore can re-tick rows but never untick them.
        /// Dictionary.Add throws if the same Id appears twice.
        /// </summary>
        void SaveCheckStates()
        {
            foreach (var ci in CheckedTransactions)
            {
                TransactionCheckStates.Add(ci.Id, ci.Checked);
            }
        }

        /// <summary>
        /// Applies the saved ticks to the rows in the reloaded DataList that have matching Ids.
        /// Saved Ids that are no longer present are ignored.
        /// </summary>
        void RestoreCheckStates()
        {
            if (TransactionCheckStates.Count == 0) return;

            foreach (var tci in TransactionCheckStates)
            {
                int transactionKey = tci.Key;
                UIStockAlertItem transactionItem =
                    DataList.FirstOrDefault(x => x.Id == transactionKey);
                if (transactionItem != null)
                {
                    transactionItem.Checked = tci.Value;
                }
            }
        }
        #endregion

        #region Private Properties

        private IPresentationInventoryService PresentationInventoryService
        {
            get
            {
                // Created on first use from the context's service factory and cached, so the
                // context must implement IServiceCreator by then.
                return _presentationInventoryService ?? (_presentationInventoryService =
                                                         ((IServiceCreator) Context).
                                                             CreateService<IPresentationInventoryService>());
            }
        }
        #endregion
        /// <summary>
        /// Requests the build summary for this single item Id and copies the result into a list for
        /// the build EntityInfo.
        /// </summary>
        IList<IAutoBuildItemSummary> GetAutoBuildItemComponentList(UIStockAlertItem stockAlertItem)
        {
            var itemIds = new List<int>()
            {
                stockAlertItem.Id
            };

            return PresentationInventoryService.GetAutoBuildItemSummary(itemIds).ToList();
        }
        #region Overrides of BaseControllerBusinessObject<IPresentationService,IStockAlertList>

        /// <summary>
        /// Should return list of data objects
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<IStockAlertList> GetDataObjectList()
        {
            ToDoListContext context = Context as ToDoListContext;
            
            return context != null ? context.GetContainerObject().StockAlerts : null;
        }

        protected override void OnResetData(bool repopulateOnly)
        {
            // Clears, then re-saves the current ticks before the base reset reloads the data, so
            // the load-completed handler can put them back.
            if (!IsResetData)
            {
                TransactionCheckStates.Clear();
                SaveCheckStates();
            }

            base.OnResetData(repopulateOnly);
        }

        #endregion
    }
}
