/*
 * Runs the item edit screen. It creates or loads an item through an item container, copies that
 * container's custom fields, lists, image, price levels and stock figures into the UI record, and
 * on save puts the record back into the container along with local validation results. After a
 * successful save it writes the item's accounts, units, tax codes and prices into the session
 * store. InitializeItem reads the same keys back to prefill the buying, selling and inventory
 * parts of a new item, once per part, tracked by three flags. Other public methods edit the sold
 * item's price matrix, copy details from another item, clear accounts or quantities that no longer
 * fit the bought, sold and inventoried flags, and delete or toggle an item through the item
 * service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Repository;
using VALNEVIK.Huxley.API.Security;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Container.Entities;
using VALNEVIK.Huxley.Domain.Exceptions;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Base.Command;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.Helpers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities;
using Huxley.Library.API;
using Huxley.Library.API.Core.Validation;
using Huxley.Library.API.Entities;
using Huxley.Library.API.Enums;
using Huxley.Library.API.Security;
using Huxley.Library.API.Services.Entities;
using Huxley.Presentation.API.DomainServices;
using Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    /// <summary>
    /// Edits a single UIItem held in DataRecord and also serves the inventory detail report
    /// drill-down through ShowAnalyseInventoryDetailReportCommand.
    /// </summary>
    public class InventoryItemController : BaseControllerRootEntity<IIntItemService, IItem, UIItemList, UIItem>, ICanShowAnalyseInventoryDetailReport
    {
        #region Fields
        /// <summary>
        /// These services are created in OnAfterInitializedController, so any member that uses them
        /// before that hook has run finds null. CopyFromItem uses the custom list, account and tax
        /// code services to look up records by id.
        /// </summary>
        private ICustomListValueService _customListvalueService;
        private IAccountService _accountService;
        private ITaxCodeService _taxCodeService;
        private IIntCardService _cardService;
        private IPresentationInventoryService _inventoryService;
        /// <summary>
        /// The three flags below are set the first time the matching part of InitializeItemImpl
        /// runs, or by CopyFromItem in edit mode. While a flag is set, session defaults are not
        /// applied again to that part for the life of this controller.
        /// </summary>
        private bool _isBuyingDetailsInitialised;
        private bool _isSellingDetailsInitialised;
        private bool _isInventoriedDetailsInitialised;
        private bool _isInvoiceNumberWarningDisplayed;
        /// <summary>
        /// Created on first use in GotMoreThanOneLocation and then reused.
        /// </summary>
        private IPresentationLocationService _locationService;
        /// <summary>
        /// Backing cache for PriceLevels. It stays null until a source returns a list.
        /// </summary>
        private IEnumerable<IPriceLevel> _priceLevels;
        /// <summary>
        /// Backing field for ShowAnalyseInventoryDetailReportCommand, created on first read unless
        /// a caller has set it.
        /// </summary>
        private IShowAnalyseInventoryDetailReportCommand _showAnalyseInventoryDetailReportCommand;

        #endregion

        #region Propeties
        /// <summary>
        /// Hides the base Context with a cast. If the base context is not an ItemContext, the
        /// getter throws InvalidCastException.
        /// </summary>
        public new ItemContext Context
        {
            get { return (ItemContext)base.Context; }

        }


        /// <summary>
        /// Set by GetNewItem or GetDataObject. The create and load hooks read custom data from it,
        /// and when it is null they inject nothing.
        /// </summary>
        public IItemContainer ItemContainer
        {
            get;
            set;
        }

        public bool IsBuyingDetailsInitialised
        {
            get
            {
                return _isBuyingDetailsInitialised;
            }
        }

        public bool IsSellingDetailsInitialised
        {
            get
            {
                return _isSellingDetailsInitialised;
            }
        }

        public bool IsInventoriedDetailsInitialised
        {
            get
            {
                return _isInventoriedDetailsInitialised;
            }
        }

        public bool IsInvoiceNumberWarningDisplayed
        {
            get
            {
                return _isInvoiceNumberWarningDisplayed;
            }
            set { _isInvoiceNumberWarningDisplayed = value; }
        }
        #endregion Properties

        #region Overrides
        /// <summary>
        /// Each service is resolved once from the item context after the base controller finishes
        /// initialising.
        /// </summary>
        protected override void OnAfterInitializedController()
        {
            _customListvalueService = Context.CreateService<ICustomListValueService>();
            _accountService = Context.CreateService<IAccountService>();
            _taxCodeService = Context.CreateService<ITaxCodeService>();
            _cardService = Context.CreateService<IIntCardService>();
            _inventoryService = Context.CreateService<IPresentationInventoryService>();
        }

        protected override void OnAfterDataRecordCreated(UIItem dataRecord)
        {
            // Parameters is cast to object[] each time. When the first element is a string, it
            // becomes the new item's number; for example, parameters {"A100"} give ItemNumber
            // "A100". An empty array or a non-string first element leaves the number unchanged.
            if (EntInfo.Parameters != null)
            {
                if (((object[])EntInfo.Parameters).Count() > 0)
                {
                    if (((object[])EntInfo.Parameters)[0] is String)
                    {
                        var itemNumber = ((object[])EntInfo.Parameters)[0].ToString();
                        dataRecord.ItemNumber = itemNumber;
                    }
                }
            }

            // A new record gets custom fields, lists, values, image and price levels, but not the
            // stock quantities or current value that a loaded record gets.
            if (ItemContainer != null)
            {
                dataRecord.InjectCustomFields(ItemContainer.CustomFields);
                dataRecord.InjectCustomLists(ItemContainer.CustomLists);
                dataRecord.InjectCustomListValues(ItemContainer.CustomListValues);
                dataRecord.InjectItemImage(ItemContainer.ItemImage);
                dataRecord.InjectPriceLevel(PriceLevels);
            }
        }

        /// <summary>
        /// The base hook runs first. The same custom data and price levels are then injected,
        /// followed by on-hand, on-order and committed quantities and current value from the
        /// container.
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UIItem dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            if (ItemContainer != null)
            {
                dataRecord.InjectCustomFields(ItemContainer.CustomFields);
                dataRecord.InjectCustomLists(ItemContainer.CustomLists);
                dataRecord.InjectCustomListValues(ItemContainer.CustomListValues);
                dataRecord.InjectItemImage(ItemContainer.ItemImage);
                dataRecord.InjectPriceLevel(PriceLevels);
                dataRecord.InjectOnHandQuantity(ItemContainer.OnHandQuantity);
                dataRecord.InjectOnOrderQuantity(ItemContainer.OnOrderQuantity);
                dataRecord.InjectOnCommittedQuantity(ItemContainer.OnCommittedQuantity);
                dataRecord.InjectCurrentValue(ItemContainer.CurrentValue);
            }
        }

        /// <summary>
        /// Stores the new container in ItemContainer so that OnAfterDataRecordCreated and
        /// SetContainerWithObjectsToProcess work on the same instance.
        /// </summary>
        public override IItem GetNewItem()
        {
            ItemContainer = Context.GetNewContainerObject(ProductCode);
            return ItemContainer.Item;
        }

        /// <summary>
        /// A null Id means there is nothing to load. Convert.ToInt32 accepts any convertible Id, so
        /// a string "42" loads container 42.
        /// </summary>
        public override IItem GetDataObject()
        {
            if (EntInfo.Id == null)
            {
                return null;
            }

            ItemContainer = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
            // A missing container, or a container without an item, raises CannotFindDataRecord
            // instead of returning null.
            if (ItemContainer == null || ItemContainer.Item == null)
            {
                throw new HuxleyUIException(UIExceptionCode.CannotFindDataRecord);
            }

            return ItemContainer.Item;
        }
        #endregion

        /// <summary>
        /// Supplied by callers. On save they are copied as a list onto the container, but only when
        /// not null.
        /// </summary>
        public IEnumerable<IItemRegister> ItemRegisters { get; set; }

        /// <summary>
        /// Runs after the base class has filled the container. It acts only on an IItemContainer
        /// whose Item is still unset, and only when the record allows saving. In any other case the
        /// container is left as the base class made it.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var itemContainer = container as IItemContainer;

            if (itemContainer == null)
                return;
            if (itemContainer.Item != null)
                return;

            if (!DataRecord.CanPerformSave)
                return;

            // The purchased and sold change flags travel with the item so that the container sees
            // which parts were switched.
            itemContainer.IsPurchasedStateChanged = DataRecord.IsPurchasedStateChanged;
            itemContainer.IsSoldStateChanged = DataRecord.IsSoldStateChanged;

            itemContainer.Item = DataRecord.BusinessObject;

            if (ItemRegisters != null)
                itemContainer.ItemRegisters = ItemRegisters.ToList();

            // When the image wrapper is present but holds no image data, the image is marked for
            // removal. With no wrapper, ItemImage is null and RemoveItemImage is false.
            itemContainer.ItemImage = DataRecord.uiItemImage == null ? null : DataRecord.uiItemImage.BusinessObject;
            itemContainer.RemoveItemImage = itemContainer.ItemImage != null && itemContainer.ItemImage.ItemImage == null;

            // Local validation results are added to the shared list only when the record
            // implements IUIValidatableLocal.
            var dataRecord = DataRecord as IUIValidatableLocal;

            if (dataRecord != null)
            {
                results.AddRange(dataRecord.ValidationResultsLocal());
            }
        }

        /// <summary>
        /// After a save, the saved item's choices are remembered in the session store as defaults
        /// for the next new item. InitializeItemImpl reads these keys back.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            // The buy account goes to BuyAccountId for bought items that are not inventoried, and
            // to BuyAccountId2 in every other case. Nothing is written when BuyAcct is null.
            if (DataRecord.BuyAcct != null)
            {
                if (DataRecord.IsBought && !DataRecord.IsInventory)
                {
                    Context.SessionStore.SetInt(StoreKeys.BuyAccountId, DataRecord.BuyAcct.Id);
                }
                else
                {
                    Context.SessionStore.SetInt(StoreKeys.BuyAccountId2, DataRecord.BuyAcct.Id);
                }
            }

            if (DataRecord.SellAcct != null)
                Context.SessionStore.SetInt(StoreKeys.SellAccountId, DataRecord.SellAcct.Id);

            if (DataRecord.InventoryAccount != null)
                Context.SessionStore.SetInt(StoreKeys.InventoryAcountId, DataRecord.InventoryAccount.Id);

            if (DataRecord.PurchasedItem != null)
            {
                Context.SessionStore.SetString(StoreKeys.BuyingUnitOfMeasure, DataRecord.PurchasedItem.BuyingUnitOfMeasure);
                // Numeric values are stored as objects. InitializeItemImpl reads them back through
                // ToString and double.Parse.
                Context.SessionStore.SetObject(StoreKeys.NumberItemsPerBuyingUnit, DataRecord.PurchasedItem.NumberItemsPerBuyingUnit);

                if (DataRecord.PurchasedItem.BuyTaxCode != null)
                    Context.SessionStore.SetInt(StoreKeys.PurchasedTaxCodeId, DataRecord.PurchasedItem.BuyTaxCode.Id);

                Context.SessionStore.SetObject(StoreKeys.RestockingAlertLevel, DataRecord.PurchasedItem.RestockingAlertLevel);

                if (DataRecord.PurchasedItem.Supplier != null)
                    Context.SessionStore.SetInt(StoreKeys.SupplierId, DataRecord.PurchasedItem.Supplier.Id);

                Context.SessionStore.SetObject(StoreKeys.DefaultOrderQuantity, DataRecord.PurchasedItem.DefaultReorderQuantity);
            }

            if (DataRecord.SoldItem != null)
            {
                // Selling defaults are written only when a sold part exists. The tax code is
                // skipped when it is null, so the previous session value stays.
                Context.SessionStore.SetObject(StoreKeys.BaseSellingPrice, DataRecord.SoldItem.BaseSellingPrice);
                Context.SessionStore.SetString(StoreKeys.SellingUnitOfMeasure, DataRecord.SoldItem.SellingUnitOfMeasure);
                Context.SessionStore.SetObject(StoreKeys.NumberItemsPerSellingUnit, DataRecord.SoldItem.NumberItemsPerSellingUnit);

                if (DataRecord.SoldItem.SellTaxCode != null)
                    Context.SessionStore.SetInt(StoreKeys.SellTaxCodeId, DataRecord.SoldItem.SellTaxCode.Id);

                Context.SessionStore.SetBoolean(StoreKeys.IsPriceTaxInclusive, DataRecord.SoldItem.IsInclusive);
            }
        }

        /// <summary>
        /// Objects that are not UIItem are ignored. The first DeleteItem call reports blocking
        /// warnings through its out parameter and returns false. The warnings are tied to the
        /// item's business object and raised through OnDeleteWarningsRaised. If a handler sets
        /// Proceed, the second overload deletes the item; otherwise the delete ends with
        /// DeleteCanceledByUser.
        /// </summary>
        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            var uiItem = objectToDelete as UIItem;
            if (uiItem != null)
            {
                try
                {
                    IEnumerable<IValidationResult> warningResults;
                    if (!ObjectService.DeleteItem(uiItem.Id, out warningResults))
                    {
                        warningResults.ForEach(x => x.BusinessObject = uiItem.BusinessObject);
                        var warningEventArgs = new WarningsConfirmationEventArgs(warningResults);
                        OnDeleteWarningsRaised(warningEventArgs);
                        if (warningEventArgs.Proceed)
                        {
                            ObjectService.DeleteItem(uiItem.Id); // force delete
                        }
                        else
                        {
                            throw new HuxleyUIException(UIExceptionCode.DeleteCanceledByUser);
                        }
                    }
                }
                catch (HuxleyValidationException validationException)
                {
                    // Validation results are tagged with the item's business object so the UI can
                    // relate them to it. The bare throw keeps the original stack trace.
                    validationException.ValidationResults.ForEach(x => x.BusinessObject = uiItem.BusinessObject);
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads the list on first read, from the context's container object and, if that yields
        /// null, from the price level service. If both give null, the cache stays null and the next
        /// read tries again.
        /// </summary>
        private IEnumerable<IPriceLevel> PriceLevels
        {
            get
            {
                if (_priceLevels == null)
                {
                    _priceLevels = Context.GetContainerObject().PriceLevels;
                    if (_priceLevels == null)
                    {
                        var service = Context.CreateService<IPriceLevelService>();
                        if (service != null)
                        {
                            _priceLevels = service.GetAllItems().ToList();
                        }
                    }
                }
                return _priceLevels;
            }
        }

        /// <summary>
        /// Lists the choices for the basis of sales tax. Key Int32.MinValue means actual selling
        /// price and 0 means base selling price. Under any product code except Custom1, one entry
        /// per price level follows, keyed by its Id and ordered by Index.
        /// </summary>
        public IEnumerable<KeyValuePair<Int32, String>> GetCalcSalesTaxOnList()
        {
            IList<KeyValuePair<Int32, String>> calSalesTaxOnList = new List<KeyValuePair<int, string>>();

            calSalesTaxOnList.Add(new KeyValuePair<int, string>(Int32.MinValue, "Actual Selling Price"));
            calSalesTaxOnList.Add(new KeyValuePair<Int32, String>(0, "Base Selling Price"));
            
            if (ProductCode != ProductCode.Custom1)
            {
                PriceLevels.OrderBy(x => x.Index).ForEach(x => calSalesTaxOnList.Add(new KeyValuePair<int, String>(x.Id, x.Name)));
            }
            
            return calSalesTaxOnList;
        }

        /// <summary>
        /// Maps SoldItem.TaxBasisPriceLevelId to a list position. With no sold item the value is
        /// treated as Int32.MinValue and gives 0; 0 gives 1. Level 3 gives 4 under Payroll or
        /// PayrollEss and -1 under any other product. Any other value, such as 7, leaves the result
        /// at 0.
        /// </summary>
        public Int32 GetCalcSalesTaxOnMappedIndex()
        {
            Int32 returnInt = 0;
            Int32 calculateSalesTaxOn = DataRecord.SoldItem != null ? DataRecord.SoldItem.TaxBasisPriceLevelId : Int32.MinValue;

            switch (calculateSalesTaxOn)
            { 
                case Int32.MinValue:
                    returnInt = 0;
                    break;
                case 0:
                    returnInt = 1;
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    if (ProductCode == ProductCode.Payroll || ProductCode == ProductCode.PayrollEss)
                    {
                        returnInt = calculateSalesTaxOn + 1;
                    }
                    else
                    {
                        returnInt = -1;
                    }

                    break;
            }

            return returnInt;
        }

        /// <summary>
        /// Removes every matrix line whose quantity exactly equals qtyToDelete, which is the whole
        /// row at that quantity. The lines are collected into a separate list first, so the matrix
        /// is not changed while it is being enumerated.
        /// </summary>
        public void DeletePriceMatrices(double qtyToDelete)
        {
            var deleteList = new UISoldItemPriceMatrixLineList();
            
            DataRecord.SoldItem.PriceMatrix.Where(l => l.Quantity == qtyToDelete).ForEach(deleteList.Add);

            DataRecord.SoldItem.DeleteMatrixLine(deleteList);

            // Reinitialising lets the sold item reflect the deleted lines.
            DataRecord.ReinitialiseSoldItem();
        }
        
        /// <summary>
        /// Adds one row of six lines at newQty. An empty matrix gets price levels 1 to 6 priced 0.
        /// Otherwise the row copies the level ids and prices of the six lines at the highest
        /// existing quantity; for example, if the lines at quantity 10 are priced 5, newQty 20 gets
        /// lines priced 5. That branch needs at least six lines at that quantity, or ElementAt
        /// throws.
        /// </summary>
        public void GetNewPriceMatrices(double newQty)
        {
            var lastQty = GetLastQuantity();
            // Emptiness is captured before the loop, so all six passes take the same branch even
            // after the first line is added.
            var isListEmpty = DataRecord.SoldItem.PriceMatrix.Count == 0;
            const Int32 count = 6;

            for (var i = 0; i < count; i++)
            {
                if (isListEmpty)
                {
                    DataRecord.SoldItem.AddNewPriceMatrixLine(i+1, newQty, 0);
                }
                else if (DataRecord.SoldItem.PriceMatrix.Count > 0)
                {
                    var priceLvlId = DataRecord.SoldItem.PriceMatrix.Where(l => l.Quantity == lastQty).ElementAt(i).PriceLevelId;
                    var priceForQty = DataRecord.SoldItem.PriceMatrix.Where(l => l.Quantity == lastQty).ElementAt(i).PriceForQuantity;
                    DataRecord.SoldItem.AddNewPriceMatrixLine(priceLvlId, newQty, priceForQty);
                }
            }

            DataRecord.ReinitialiseSoldItem();
        }

        /// <summary>
        /// Returns the highest distinct quantity in the matrix, or 0 when it is empty. For example,
        /// quantities {0, 10, 5} give 10.
        /// </summary>
        public double GetLastQuantity()
        {
            double result = 0;

            if (DataRecord.SoldItem.PriceMatrix.Count > 0)
            {
                result = DataRecord.SoldItem.PriceMatrix
                                           .GroupBy(l => l.Quantity)
                                           .OrderBy(l => l.Key)
                                           .Last().Key;
            }

            return result;
        }

        /// <summary>
        /// qtySet is a zero-based index into the distinct quantities sorted ascending. For example,
        /// with quantities {0, 5, 10}, qtySet 1 gives 5. An empty matrix or qtySet 3 gives null. A
        /// negative qtySet passes the count check and makes ElementAt throw.
        /// </summary>
        public double? GetQuantityForPriceMatrix(int qtySet)
        {
            double? result = null;

            if (DataRecord.SoldItem.PriceMatrix.Count > 0)
            {
                var set = DataRecord.SoldItem.PriceMatrix.GroupBy(l => l.Quantity);

                if (qtySet < set.Count())
                {
                    result = set.OrderBy(l => l.Key).ElementAt(qtySet).Key;
                }
            }

            return result;
        }
        /// <summary>
        /// Moves every line of the qtySet-th quantity to newQty. Value needs qtySet to be in range,
        /// or it throws InvalidOperationException. Unlike the add and delete methods, this one does
        /// not reinitialise the sold item.
        /// </summary>
        public void UpdateQuantityForPriceMatrix(int qtySet, double newQty)
        {
            if (DataRecord.SoldItem.PriceMatrix.Count > 0)
            {
                var oldQty = GetQuantityForPriceMatrix(qtySet).Value;

                foreach (var item in DataRecord.SoldItem.PriceMatrix.Where(l => l.Quantity == oldQty))
                {
                    item.Quantity = newQty;
                }
            }
        }

        /// <summary>
        /// Returns the editor list filtered to inventoried items other than the current one
        /// </summary>
        public IList FilterEditorList(IList<UIItemLookup> itemList)
        {
            // A null list gives null. Otherwise the filtered copy is a List, which satisfies the
            // IList return type.
            if (itemList != null)
            {
                return itemList.Where(x => (x.IsInventoried) && (x.Id != DataRecord.Id)).ToList();
            }
            return null;
        }

        /// <summary>
        /// The auto-build part is created only when absent, so existing build details survive
        /// repeat calls. The quantity built starts at 1.
        /// </summary>
        public void GetNewItemAutoBuild()
        {
            if (DataRecord.InventoriedItem.ItemAutoBuild == null)
            {
                var autoBuildItem = ObjectService.GetNewItemAutoBuild();
                DataRecord.InventoriedItem.ItemAutoBuild = new UIItemAutoBuild(autoBuildItem);
                DataRecord.InventoriedItem.ItemAutoBuild.QuantityBuilt = 1;
            }
        }

        public void SetHistoryYear(int year)
        {
            DataRecord.HistoryYear = year;
        }

        /// <summary>
        /// Joins the business object's number and name with five spaces. Before a record is loaded
        /// it returns an empty string.
        /// </summary>
        public String GetItemNumberAndNameText()
        {
            if (IsDataRecordLoaded)
            {
                return DataRecord.BusinessObject.ItemNumber + "     " + DataRecord.BusinessObject.ItemName;
            }
            return String.Empty;
        }

        /// <summary>
        /// The &amp;&amp; means a new record never reaches the inventory service and always reports
        /// no sales. ItemHasPurchase below follows the same rule.
        /// </summary>
        public bool ItemHasSales()
        {
            return !DataRecord.IsNew && _inventoryService.HasSaleTransactionsByItem(DataRecord.Id);
        }

        public bool ItemHasPurchase()
        {
            return !DataRecord.IsNew && _inventoryService.HasPurchaseTransactionsByItem(DataRecord.Id);
        }

        /// <summary>
        /// True only for the Payroll product with more than one location. The &amp;&amp; skips the
        /// location lookup, and so the service creation, for other products.
        /// </summary>
        public bool MultiLocation
        {
            get
            {
                return ProductCode == ProductCode.Payroll && GotMoreThanOneLocation();
            }
        }

        /// <summary>
        /// Defaults are set inside a scope that turns validation off. The using disposes the scope
        /// even if the implementation throws.
        /// </summary>
        public void InitializeItem(ItemDisplayType displayType)
        {
            using (Context.Validation.CreateValidationStatusScope(ObjectValidationState.DoNotValidate))
            {
                InitializeItemImpl(displayType);
            }
        }

        /// <summary>
        /// For buying, selling and inventory, the first call fills a new sub-record from session
        /// defaults. The flag is set even when the sub-record is not new, so a later call never
        /// overwrites values. Default runs on every call.
        /// </summary>
        void InitializeItemImpl(ItemDisplayType displayType)
        {
            switch (displayType)
            {
                case ItemDisplayType.Buying:
                {
                    if(!_isBuyingDetailsInitialised)
                    {
                        var sessionStore = Context.SessionStore;

                        if (DataRecord.PurchasedItem.IsNew)
                        {
                            DataRecord.PurchasedItem.BuyingUnitOfMeasure = sessionStore.GetString(StoreKeys.BuyingUnitOfMeasure, String.Empty);
                            // Session values come back as objects and are parsed from their string
                            // form. The default of 1 applies when no value is stored.
                            DataRecord.PurchasedItem.NumberItemsPerBuyingUnit = double.Parse(sessionStore.GetObject(StoreKeys.NumberItemsPerBuyingUnit, 1).ToString());
                            var purchasedTaxCodeId = sessionStore.GetInt(StoreKeys.PurchasedTaxCodeId, 0);
                            // Ids are applied only when greater than 0. The default of 0 means
                            // nothing was stored, so the existing tax code stays.
                            if (purchasedTaxCodeId > 0)
                            {
                                DataRecord.PurchasedItem.BusinessObject.BuyTaxCodeId = purchasedTaxCodeId;
                            }

                            // An inventoried item takes its restock level from the inventoried
                            // part instead of the session store.
                            if (DataRecord.IsInventory)
                            {
                                DataRecord.PurchasedItem.RestockingAlertLevel = DataRecord.InventoriedItem.MinimumLevelForReinventoryAlert;
                            }
                            else
                            {
                                DataRecord.PurchasedItem.RestockingAlertLevel = double.Parse(sessionStore.GetObject(StoreKeys.RestockingAlertLevel, 0).ToString());
                            }

                            var supplierId = sessionStore.GetInt(StoreKeys.SupplierId, 0);
                            if (supplierId > 0)
                            {
                                DataRecord.PurchasedItem.BusinessObject.SupplierId = supplierId;
                            }

                            DataRecord.PurchasedItem.DefaultReorderQuantity = double.Parse(sessionStore.GetObject(StoreKeys.DefaultOrderQuantity, 0).ToString());

                            var buyAccountId = 0;

                            // The key is chosen by the inventory flag here, while the Inventory
                            // branch below chooses it by the bought flag.
                            if (!DataRecord.IsInventory)
                                buyAccountId = sessionStore.GetInt(StoreKeys.BuyAccountId, 0);
                            else
                                buyAccountId = sessionStore.GetInt(StoreKeys.BuyAccountId2, 0);

                            if (buyAccountId > 0)
                            {
                                // For an item that is inventoried and sold, the stored account
                                // becomes the cost of sales account; otherwise it becomes the
                                // expense account.
                                if (DataRecord.BusinessObject.IsInventoried && DataRecord.BusinessObject.IsSold)
                                    DataRecord.BusinessObject.CostOfSalesAccountId = buyAccountId;
                                else
                                    DataRecord.BusinessObject.ExpenseAccountId = buyAccountId;
                            }
                        }
                        _isBuyingDetailsInitialised = true;
                    }
                    break;
                }
                case ItemDisplayType.Selling:
                {
                    if(!_isSellingDetailsInitialised)
                    {
                        var sessionStore = Context.SessionStore;
                        if (DataRecord.SoldItem != null && DataRecord.SoldItem.IsNew)
                        {
                            // Property change notifications are held back while the defaults are
                            // assigned and turned back on at the end of this block.
                            DataRecord.SuppressUIPropertyChanged = true;
                            DataRecord.SoldItem.CalcSalesTaxOn = CalculateSalesTaxOn.TaxOnRequestedSellingPrice;
                            DataRecord.SoldItem.NumberItemsPerSellingUnit = double.Parse(sessionStore.GetObject(StoreKeys.NumberItemsPerSellingUnit, 1).ToString());
                            // The stored base price is parsed as decimal from its string form.
                            // When none is stored, the given decimal default is used.
                            DataRecord.SoldItem.BaseSellingPrice = decimal.Parse(sessionStore.GetObject(StoreKeys.BaseSellingPrice, (new decimal(0, 0, 0, false, 1))).ToString());
                            DataRecord.SoldItem.SellingUnitOfMeasure = sessionStore.GetString(StoreKeys.SellingUnitOfMeasure, String.Empty);

                            var sellTaxCodeId = sessionStore.GetInt(StoreKeys.SellTaxCodeId, 0);
                            if (sellTaxCodeId > 0)
                            {
                                DataRecord.SoldItem.BusinessObject.SellTaxCodeId = sellTaxCodeId;
                            }

                            var incomeAccountId = sessionStore.GetInt(StoreKeys.SellAccountId, 0);
                            if (incomeAccountId > 0)
                            {
                                DataRecord.BusinessObject.IncomeAccountId = incomeAccountId;
                            }
                            DataRecord.SoldItem.IsInclusive = sessionStore.GetBoolean(StoreKeys.IsPriceTaxInclusive, false);

                            // With an empty matrix, a row of six lines at quantity 0 is created.
                            // Each line is priced with the base selling price when it has one; for
                            // example, a base price of 12.50 gives six lines at quantity 0 priced
                            // 12.50.
                            if (DataRecord.SoldItem.PriceMatrix.Count == 0)
                            {
                                GetNewPriceMatrices(0);

                                if (DataRecord.SoldItem.BaseSellingPrice.HasValue)
                                {
                                    DataRecord.SoldItem.PriceMatrix.Where(l => l.Quantity == 0).ForEach(
                                        i => i.PriceForQuantity = DataRecord.SoldItem.BaseSellingPrice.Value);
                                }
                            }
                            DataRecord.SuppressUIPropertyChanged = false;
                        }
                        _isSellingDetailsInitialised = true;
                    }
                    break;
                }
                case ItemDisplayType.Inventory:
                {
                    if(!_isInventoriedDetailsInitialised)
                    {
                        var sessionStore = Context.SessionStore;
                        if (DataRecord.InventoriedItem.IsNew)
                        {
                            // A bought item with a restock level set shares that level. Otherwise
                            // the session value is used and mirrored into the purchased part,
                            // along with items per buying unit from the session.
                            if (DataRecord.IsBought && DataRecord.PurchasedItem.RestockingAlertLevel.HasValue)
                                DataRecord.InventoriedItem.MinimumLevelForReinventoryAlert = DataRecord.PurchasedItem.RestockingAlertLevel;
                            else
                            {
                                DataRecord.InventoriedItem.MinimumLevelForReinventoryAlert = double.Parse(sessionStore.GetObject(StoreKeys.RestockingAlertLevel, 0).ToString());
                                if (DataRecord.IsBought)
                                {
                                    DataRecord.PurchasedItem.RestockingAlertLevel = DataRecord.InventoriedItem.MinimumLevelForReinventoryAlert;
                                    DataRecord.PurchasedItem.NumberItemsPerBuyingUnit = double.Parse(sessionStore.GetObject(StoreKeys.NumberItemsPerBuyingUnit, 1).ToString());
                                }
                            }

                            // Makes sure the auto-build part exists before the item is shown.
                            // GetNewItemAutoBuild also checks for null.
                            if(DataRecord.InventoriedItem.ItemAutoBuild == null)
                            {
                                GetNewItemAutoBuild();
                            }

                            // The reorder quantity comes from the purchased part when the item is
                            // bought and the quantity is set; otherwise it is 0.
                            if (DataRecord.IsBought && DataRecord.PurchasedItem.DefaultReorderQuantity.HasValue)
                                DataRecord.InventoriedItem.DefaultReorderQuantity = DataRecord.PurchasedItem.DefaultReorderQuantity;
                            else
                                DataRecord.InventoriedItem.DefaultReorderQuantity = 0;

                            // The variable is reused below for the expense or cost of sales
                            // account, chosen by the bought flag.
                            var inventoryAccountId = sessionStore.GetInt(StoreKeys.InventoryAcountId, 0);
                            if (inventoryAccountId > 0)
                            {
                                DataRecord.BusinessObject.InventoriedAcctId = inventoryAccountId;
                            }

                            // Expense account
                            if (!DataRecord.IsBought)
                                inventoryAccountId = sessionStore.GetInt(StoreKeys.BuyAccountId, 0);
                            else
                                inventoryAccountId = sessionStore.GetInt(StoreKeys.BuyAccountId2, 0);

                            if (inventoryAccountId > 0)
                            {
                                if (DataRecord.BusinessObject.IsInventoried && DataRecord.BusinessObject.IsSold)
                                    DataRecord.BusinessObject.CostOfSalesAccountId = inventoryAccountId;
                                else
                                    DataRecord.BusinessObject.ExpenseAccountId = inventoryAccountId;
                            }
                        }
                        _isInventoriedDetailsInitialised = true;
                    }
                    break;
                }
                // Fills a null name with the localised default name and a null description with an
                // empty string. An empty name is left as it is.
                case ItemDisplayType.Default:
                {
                    if (DataRecord.ItemName == null)
                        DataRecord.ItemName = Languages.InventoryItemDetail_DefaultName;

                    if(DataRecord.Description == null)
                        DataRecord.Description = String.Empty;

                    break;
                }
            }
        }

        /// <summary>
        /// Snapshots the current details of the given part through the record's clone methods.
        /// Default does nothing.
        /// </summary>
        public void SaveLatestBuyingSeliingInvetoryDetails(ItemDisplayType displayType)
        {
            switch (displayType)
            {
                case ItemDisplayType.Selling:
                    DataRecord.CloneSellingDetails();
                    break;
                case ItemDisplayType.Buying:
                    DataRecord.CloneBuyingDetails();
                    break;
                case ItemDisplayType.Inventory:
                    DataRecord.CloneInventoryDetails();
                    break;
            }
        }

        /// <summary>
        /// Loads the source item by id and does nothing if it is not found. When copyAll is true,
        /// it copies flags, accounts, custom data and buying and inventory details. Whenever the
        /// source has a sold part, the base price and price matrix are copied whatever copyAll is.
        /// </summary>
        public void CopyFromItem(Int32 itemToCopyFromId, Boolean copyAll)
        {
            IItem itemToCopyFrom = ObjectService.GetItemById(itemToCopyFromId);

            if(itemToCopyFrom != null)
            {
                if (copyAll)
                {
                    // Buying / Inventory
                    if (DataRecord.IsBought != itemToCopyFrom.IsPurchased && itemToCopyFrom.PurchasedItem != null)
                    {
                        if (itemToCopyFrom.IsPurchased)
                        {
                            if (EntInfo.Mode == EditMode.Edit)
                            {
                                if (_isBuyingDetailsInitialised == false)
                                {
                                    _isBuyingDetailsInitialised = true;
                                }
                            }
                        }
                        DataRecord.IsBought = _inventoryService.HasPurchaseTransactionsByItem(DataRecord.Id) ? DataRecord.IsBought : itemToCopyFrom.IsPurchased;
                    }
                    
                    if (DataRecord.IsSold != itemToCopyFrom.IsSold && itemToCopyFrom.SoldItem != null)
                    {
                        if (itemToCopyFrom.IsSold)
                        {
                            if (EntInfo.Mode == EditMode.Edit)
                            {
                                if (_isSellingDetailsInitialised == false)
                                {
                                    _isSellingDetailsInitialised = true;
                                }
                            }
                        }
                        DataRecord.IsSold = _inventoryService.HasSaleTransactionsByItem(DataRecord.Id) ? DataRecord.IsSold : itemToCopyFrom.IsSold;
                    }
                    
                    if (DataRecord.IsInventory != itemToCopyFrom.IsInventoried && itemToCopyFrom.InventoriedItem != null)
                    {
                        if (itemToCopyFrom.IsInventoried)
                        {
                            if (EntInfo.Mode == EditMode.Edit)
                            {
                                if (_isInventoriedDetailsInitialised == false)
                                {
                                    _isInventoriedDetailsInitialised = true;
                                }
                            }
                        }
                        DataRecord.IsInventory = _inventoryService.HasInventoryTransactionsByItem(DataRecord.Id) ? DataRecord.IsInventory : itemToCopyFrom.IsInventoried;
                    }

                    // Account Linking
                    if (itemToCopyFrom.BuyAcctId.HasValue)
                    {
                        if (itemToCopyFrom.BuyAcctId.Value != -1)
                        {
                            var buyAcct = new UIAccount(_accountService.GetItemById(itemToCopyFrom.BuyAcctId.Value));
                            SetupUIModel(buyAcct);
                            DataRecord.BuyAcct = buyAcct;
                        }
                    }
                    if (itemToCopyFrom.SellAcctId.HasValue)
                    {
                        if (itemToCopyFrom.SellAcctId.Value != -1)
                        {
                            var sellAcct = new UIAccount(_accountService.GetItemById(itemToCopyFrom.SellAcctId.Value));
                            SetupUIModel(sellAcct);
                            DataRecord.SellAcct = sellAcct;
                        }
                    }
                    if (itemToCopyFrom.InventoriedAcctId.HasValue)
                    {
                        if (itemToCopyFrom.InventoriedAcctId.Value != -1)
                        {
                            var inventoryAcct = new UIAccount(_accountService.GetItemById(itemToCopyFrom.InventoriedAcctId.Value));
                            SetupUIModel(inventoryAcct);
                            DataRecord.InventoriedAcct = inventoryAcct;
                        }
                    }

                    // Description Toggle
                    DataRecord.UseDescription = itemToCopyFrom.UseItemDescriptionOnSalesPurchases;

                    //set custom field values to itemToCopyFrom's values
                    if (itemToCopyFrom.CustomFieldValues.Count() > 0)
                    {
                        if (itemToCopyFrom.CustomFieldValues.Where(x => x.Index == 0).FirstOrDefault() != null)
                        {
                            DataRecord.CustomFieldValue1 = itemToCopyFrom.CustomFieldValues.Where(x => x.Index == 0).FirstOrDefault().Value;
                        }
                        if (itemToCopyFrom.CustomFieldValues.Where(x => x.Index == 1).FirstOrDefault() != null)
                        {
                            DataRecord.CustomFieldValue2 = itemToCopyFrom.CustomFieldValues.Where(x => x.Index == 1).FirstOrDefault().Value;
                        }
                        if (itemToCopyFrom.CustomFieldValues.Where(x => x.Index == 2).FirstOrDefault() != null)
                        {
                            DataRecord.CustomFieldValue3 = itemToCopyFrom.CustomFieldValues.Where(x => x.Index == 2).FirstOrDefault().Value;
                        }
                    }

                    //If CopyForm Item Does not contain any Metadata then remove Metadata of newtemplateitem as well
                    if (itemToCopyFrom.CustomFieldValues.Count() == 0)
                    {
                        DataRecord.CustomFieldValue1 = DataRecord.CustomFieldValue2 = DataRecord.CustomFieldValue3 = string.Empty;
                    }
                    
                    //Custom Lists
                    if (DataRecord.CustomListValues.Count > 0)
                    {
                        // A ToList snapshot is iterated so that removing values does not change
                        // the collection being enumerated.
                        DataRecord.CustomListValues.ToList().ForEach(l => DataRecord.CustomListValues.Remove(l));
                    }

                    // All three list slots are cleared first. Each source value id is then looked
                    // up, and the first value whose parent is an item list at index 0, 1 or 2
                    // fills slot 1, 2 or 3. A slot with no match stays null.
                    DataRecord.CustomListValue1 = DataRecord.CustomListValue2 = DataRecord.CustomListValue3 = null;
                    
                    if (itemToCopyFrom.CustomListValues.Count > 0)
                    {
                        var lstCustomListValue = new List<UICustomListValue>();
                        
                        foreach (int id in itemToCopyFrom.CustomListValues)
                        {
                            var uiCustomListValue = new UICustomListValue(_customListvalueService.GetItemById(id));
                            uiCustomListValue.SetContext(Context);
                            lstCustomListValue.Add(uiCustomListValue);
                        }

                        var lstA = lstCustomListValue.Where(x => x != null).Where(x => x.ParentCustomList.Type == CustomListType.Item).Where(x => x.ParentCustomList.ListIndex == 0).FirstOrDefault();
                        DataRecord.CustomListValue1 = lstA;

                        var lstB = lstCustomListValue.Where(x => x != null).Where(x => x.ParentCustomList.Type == CustomListType.Item).Where(x => x.ParentCustomList.ListIndex == 1).FirstOrDefault();
                        DataRecord.CustomListValue2 = lstB;


                        var lstC = lstCustomListValue.Where(x => x != null).Where(x => x.ParentCustomList.Type == CustomListType.Item).Where(x => x.ParentCustomList.ListIndex == 2).FirstOrDefault();
                        DataRecord.CustomListValue3 = lstC;
                    }

                    if (itemToCopyFrom.PurchasedItem != null)
                    {
                        DataRecord.PurchasedItem.BuyingUnitOfMeasure = itemToCopyFrom.PurchasedItem.BuyingUnitOfMeasure;
                        // A tax code is wrapped only when the source has an id. Missing quantities
                        // and levels become 0, and the supplier id is copied as it is.
                        DataRecord.PurchasedItem.BuyTaxCode = itemToCopyFrom.PurchasedItem.BuyTaxCodeId.HasValue ? new UITaxCode(_taxCodeService.GetItemById(itemToCopyFrom.PurchasedItem.BuyTaxCodeId.Value)) : null;
                        DataRecord.PurchasedItem.DefaultReorderQuantity = itemToCopyFrom.PurchasedItem.DefaultReorderQuantity.HasValue ? itemToCopyFrom.PurchasedItem.DefaultReorderQuantity.Value : 0;
                        DataRecord.PurchasedItem.NumberItemsPerBuyingUnit = itemToCopyFrom.PurchasedItem.NumberItemsPerBuyingUnit.HasValue ? itemToCopyFrom.PurchasedItem.NumberItemsPerBuyingUnit.Value : 0;
                        DataRecord.PurchasedItem.RestockingAlertLevel = itemToCopyFrom.PurchasedItem.RestockingAlertLevel.HasValue ? itemToCopyFrom.PurchasedItem.RestockingAlertLevel.Value : 0;
                        DataRecord.PurchasedItem.BusinessObject.SupplierId = itemToCopyFrom.PurchasedItem.SupplierId;
                    }

                    if (itemToCopyFrom.InventoriedItem != null)
                        DataRecord.InventoriedItem.MinimumLevelForReinventoryAlert = itemToCopyFrom.InventoriedItem.MinimumLevelForReinventoryAlert.HasValue ? itemToCopyFrom.InventoriedItem.MinimumLevelForReinventoryAlert : 0;
                }

                if (itemToCopyFrom.SoldItem != null)
                {
                    if (copyAll)
                    {
                        // CalcSalesTaxOn must be assigned before TaxBasisPriceLevelId, because
                        // that fallback reads it.
                        DataRecord.SoldItem.CalcSalesTaxOn = itemToCopyFrom.SoldItem.CalcSalesTaxOn;
                        DataRecord.SoldItem.IsInclusive = itemToCopyFrom.SoldItem.IsInclusive;
                        DataRecord.SoldItem.NumberItemsPerSellingUnit = itemToCopyFrom.SoldItem.NumberItemsPerSellingUnit.HasValue ? itemToCopyFrom.SoldItem.NumberItemsPerSellingUnit.Value : 0;
                        DataRecord.SoldItem.SellingUnitOfMeasure = itemToCopyFrom.SoldItem.SellingUnitOfMeasure;
                        DataRecord.SoldItem.SellTaxCode = itemToCopyFrom.SoldItem.SellTaxCodeId.HasValue ? new UITaxCode(_taxCodeService.GetItemById(itemToCopyFrom.SoldItem.SellTaxCodeId.Value)) : null;
                        // Uses the source's tax basis id when present. Otherwise it uses
                        // Int32.MinValue when tax is on the requested selling price and 0 for any
                        // other choice, the same keys GetCalcSalesTaxOnList offers.
                        DataRecord.SoldItem.TaxBasisPriceLevelId = itemToCopyFrom.SoldItem.TaxBasisPriceLevelId.HasValue ? itemToCopyFrom.SoldItem.TaxBasisPriceLevelId.Value : (DataRecord.SoldItem.CalcSalesTaxOn == CalculateSalesTaxOn.TaxOnRequestedSellingPrice) ? int.MinValue : 0;
                    }

                    // A null source base price becomes 0.
                    DataRecord.SoldItem.BaseSellingPrice = itemToCopyFrom.SoldItem.BaseSellingPrice ?? 0;

                    // Price Matrix
                    if (DataRecord.SoldItem.PriceMatrix.Count() == 0)
                    {
                        foreach (var matrixLine in itemToCopyFrom.SoldItem.PriceMatrix)
                        {
                            DataRecord.SoldItem.AddNewPriceMatrixLine(matrixLine.PriceLevelId, matrixLine.Quantity, matrixLine.PriceForQuantity);
                        }
                    }
                    else
                    {
                        var deleteList = new UISoldItemPriceMatrixLineList();
                        DataRecord.SoldItem.PriceMatrix.ToList().ForEach(deleteList.Add);
                        if(deleteList.Count > 0)
                        {
                            DataRecord.SoldItem.DeleteMatrixLine(deleteList);
                        }

                        foreach (var matrixLine in itemToCopyFrom.SoldItem.PriceMatrix)
                        {
                            DataRecord.SoldItem.AddNewPriceMatrixLine(matrixLine.PriceLevelId, matrixLine.Quantity, matrixLine.PriceForQuantity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears accounts that do not fit the current flags. The expense account is kept only when
        /// bought and not inventoried; cost of sales only when sold and inventoried; income
        /// whenever sold; inventory whenever inventoried. For example, an item that is bought and
        /// sold but not inventoried loses its cost of sales and inventory accounts.
        /// </summary>
        public void ResetAccounts()
        {
            var isBought = DataRecord.IsBought;
            var isSold = DataRecord.IsSold;
            var isInventory = DataRecord.IsInventory;

            if (!isBought && !isSold && !isInventory)
            {
                DataRecord.ExpenseAccount = DataRecord.CostOfSalesAccount = DataRecord.IncomeAccount = DataRecord.InventoryAccount = null;
            }
            else if (!isBought && !isSold && isInventory)
            {
                DataRecord.ExpenseAccount = DataRecord.CostOfSalesAccount = DataRecord.IncomeAccount = null;
            }
            else if (!isBought && isSold && !isInventory)
            {
                DataRecord.ExpenseAccount = DataRecord.CostOfSalesAccount = DataRecord.InventoryAccount = null;
            }
            else if (!isBought && isSold && isInventory)
            {
                DataRecord.ExpenseAccount = null;
            }
            else
                if (isBought && !isSold && !isInventory)
                {
                    DataRecord.CostOfSalesAccount = DataRecord.IncomeAccount = DataRecord.InventoryAccount = null;
                }
                else
                    if (isBought && !isSold && isInventory)
                    {
                        DataRecord.ExpenseAccount = DataRecord.CostOfSalesAccount = DataRecord.IncomeAccount = null;
                    }
                    else
                        if (isBought && isSold && !isInventory)
                        {
                            DataRecord.CostOfSalesAccount = DataRecord.InventoryAccount = null;
                        }
                        else
                            if (isBought && isSold && isInventory)
                            {
                                DataRecord.ExpenseAccount = null;
                            }
        }

        /// <summary>
        /// For a bought item that is not inventoried, items per buying unit and the restock level
        /// are cleared. For a bought, inventoried item, the reorder quantity and restock level are
        /// copied to the inventoried part when set. An inventoried item that is not bought gets a
        /// reorder quantity of 0.
        /// </summary>
        public void ResetNulllableData()
        {
            var isBought = DataRecord.IsBought;
            var isSold = DataRecord.IsSold;
            
            if (!DataRecord.IsInventory)
            {
                if (isBought)
                {
                    DataRecord.PurchasedItem.NumberItemsPerBuyingUnit = null;
                    DataRecord.PurchasedItem.RestockingAlertLevel = null;
                }
            }
            else
            {
                if (isBought)
                {
                    if (DataRecord.PurchasedItem.DefaultReorderQuantity.HasValue)
                    { DataRecord.InventoriedItem.DefaultReorderQuantity = DataRecord.PurchasedItem.DefaultReorderQuantity; }

                    if (DataRecord.PurchasedItem.RestockingAlertLevel.HasValue)
                    { DataRecord.InventoriedItem.MinimumLevelForReinventoryAlert = DataRecord.PurchasedItem.RestockingAlertLevel; }
                }
                else
                {
                    DataRecord.InventoriedItem.DefaultReorderQuantity = 0;
                }

            }
        }

        /// <summary>
        /// Removes dummy history lines, iterating a ToList snapshot so the removal does not disturb
        /// the enumeration.
        /// </summary>
        public void ResetHistoryLines()
        {
            if (DataRecord.HistoryLines.Count > 0)
            {
                DataRecord.HistoryLines.Where(l => l.IsDummy).ToList().ForEach(l => DataRecord.HistoryLines.Remove(l));
            }
        }

        /// <summary>
        /// Reloads the item by id from the service, flips IsInactive and saves it. The passed
        /// UIItem is not changed, and a null UIItem is ignored.
        /// </summary>
        public void ToggleActiveStatus(UIItem uiItem)
        {
            if (uiItem != null)
            {
                var item = ObjectService.GetItemById(uiItem.Id);
                item.IsInactive = !item.IsInactive;
                ObjectService.UpdateItem(item);
            }
        }

        #region Reports

        public IShowAnalyseInventoryDetailReportCommand ShowAnalyseInventoryDetailReportCommand
        {
            // Created on first read with the current context and cached in the field. The setter
            // lets a caller supply another command.
            get { return _showAnalyseInventoryDetailReportCommand ?? (_showAnalyseInventoryDetailReportCommand = new ShowAnalyseInventoryDetailReportCommand(Context)); }
            set { _showAnalyseInventoryDetailReportCommand = value; }
        }

        public void AnalyseReportDrillDownInvoked()
        {
            // Runs the report command for the record being edited.
            ShowAnalyseInventoryDetailReportCommand.Execute(DataRecord.Id);
        }


        #endregion Reports

        public bool UserHasAccessToHistoryTab()
        {
            // Any entitlement answer other than No grants access to the history tab.
            return Context.CurrentUser.HasEntitlement(SystemEntitlementId.ShowItemHistoryTab) != HasEntitlement.No;
        }

        /// <summary>
        /// Creates the location service on first call and asks it whether more than one location is
        /// in use.
        /// </summary>
        private bool GotMoreThanOneLocation()
        {
            if (_locationService == null)
            {
                _locationService = Context.CreateService<IPresentationLocationService>();
            }
            return _locationService.IsMultiLocation();
        }
    }
}
