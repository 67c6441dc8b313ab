/*
 * Wraps an item record for the item screen. It records whether the item was bought, sold and
 * inventoried when loaded; the detail facades use this to flag a section as new, and the
 * state-changed checks compare against it. The buying, selling and inventory facades are built
 * lazily and dropped whenever a new record is injected. The Clone methods snapshot a section so
 * that switching it back on restores those values. Lookup data, stock figures and the image are
 * pushed in through the Inject methods, each raising a change notice. Setting HistoryYear reads
 * twelve monthly register lines through the context's service.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;
using VALNEVIK.Huxley.UI.Model.Facades.ItemRegisters;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItem : UIEntity<IItem>
    {
        public UIItem()
        {
        }

        /// <summary>
        /// Records the loaded flags at once, so the state-changed checks and the detail facades'
        /// IsNew flags compare against the record as given.
        /// </summary>
        public UIItem(IItem item) : base(item)
        {
            RememberLoadedState();
        }

        /// <summary>
        /// These flags are snapshots taken by RememberLoadedState and are not kept in step with
        /// later edits.
        /// </summary>
        private bool _loadedBought;
        private bool _loadedSold;
        private bool _loadedInventory;
        private UIPurchasedItem _purchasedItem;
        private UISoldItem _soldItem;
        private UIInventoriedItem _inventoriedItem;
        /// <summary>
        /// The copies stay null until the matching Clone method runs. While a copy is null, setting
        /// the section's flag to true restores nothing.
        /// </summary>
        private IPurchasedItem _buyingCopy;
        private ISoldItem _sellingCopy;
        private IInventoriedItem _inventoryCopy;
        /// <summary>
        /// Holds 0 until HistoryYear is set, and HistoryLines stays empty until then.
        /// </summary>
        private int _historyYear;

        /// <summary>
        /// A newly injected record needs fresh snapshots and facades; the cached facades would
        /// otherwise keep wrapping the old record's details.
        /// </summary>
        public override void InjectBusinessObject(IItem businessObject)
        {
            base.InjectBusinessObject(businessObject);
            RememberLoadedState();
        }

        /// <summary>
        /// Clearing the caches makes the next read of each detail property build its facade from
        /// the current record.
        /// </summary>
        private void RememberLoadedState()
        {
            _loadedBought = BusinessObject.IsBought;
            _loadedSold = BusinessObject.IsSold;
            _loadedInventory = BusinessObject.IsInventory;
            _purchasedItem = null;
            _soldItem = null;
            _inventoriedItem = null;
        }

        public bool IsNew => BusinessObject.IsNew;

        public int? IncomeAccountId => BusinessObject.IncomeAccountId;

        public bool IsInventoried => BusinessObject.IsInventoried;

        /// <summary>
        /// The price the item sells at for that many units: the price of the customer's price
        /// level for the largest quantity break not above the units, else the base selling price.
        /// </summary>
        public decimal GetSoldItemPrice(int? priceLevelId, double quantity)
        {
            var sold = BusinessObject.SoldItem;
            // Example: a level with breaks of 1 at 10, 10 at 9 and 50 at 8, and a quantity of 20.
            // The breaks at 1 and 10 qualify, the largest is taken, and the price is 9. A quantity
            // of 0.5 matches no break, so the base price is used. With no selling details at all,
            // the result is 0.
            var level = sold?.PriceMatrix?.Where(p => p.PriceLevelId == priceLevelId && p.Quantity <= quantity).OrderByDescending(p => p.Quantity).FirstOrDefault();
            return level?.PriceForQuantity ?? sold?.BaseSellingPrice ?? 0;
        }

        /// <summary>
        /// These checks compare the current flag with the value recorded at load or injection.
        /// </summary>
        public bool IsPurchasedStateChanged => BusinessObject.IsBought != _loadedBought;

        public bool IsSoldStateChanged => BusinessObject.IsSold != _loadedSold;

        public bool UseDescription
        {
            get { return BusinessObject.UseItemDescriptionOnSalesPurchases; }
            set { BusinessObject.UseItemDescriptionOnSalesPurchases = value; OnPropertyChanged(nameof(UseDescription)); }
        }

        /// <summary>The buying details; new when the item is new or was not bought when loaded.</summary>
        public UIPurchasedItem PurchasedItem => _purchasedItem ?? (_purchasedItem = Build(new UIPurchasedItem(BusinessObject.PurchasedItem) { IsNew = IsNew || !_loadedBought }));

        /// <summary>
        /// Built once and cached. The facade is flagged new when the item is new or was not sold at
        /// load, and Build gives it the context if there is one.
        /// </summary>
        public UISoldItem SoldItem => _soldItem ?? (_soldItem = Build(new UISoldItem(BusinessObject.SoldItem) { IsNew = IsNew || !_loadedSold }));

        /// <summary>
        /// Flagged new when the item is new or was not inventoried at load.
        /// </summary>
        public UIInventoriedItem InventoriedItem => _inventoriedItem ?? (_inventoriedItem = Build(new UIInventoriedItem(BusinessObject.InventoriedItem) { IsNew = IsNew || !_loadedInventory }));

        /// <summary>
        /// The context is passed on only when it already exists. A facade cached before the context
        /// is set keeps having no context until it is rebuilt.
        /// </summary>
        private TModel Build<TModel>(TModel model) where TModel : class, VALNEVIK.Huxley.UI.API.Base.IUIObject
        {
            if (Context != null)
            {
                model.SetContext(Context);
            }
            return model;
        }

        /// <summary>Builds the selling details afresh, so their price matrix shows the lines as they now are.</summary>
        public void ReinitialiseSoldItem()
        {
            // Reading SoldItem builds the facade first if needed, so its IsNew flag carries over
            // to the replacement.
            var isNew = SoldItem.IsNew;
            _soldItem = Build(new UISoldItem(BusinessObject.SoldItem) { IsNew = isNew });
            OnPropertyChanged(nameof(SoldItem));
        }

        /// <summary>Keeps a copy of the buying details, put back when buying is turned off and on again.</summary>
        public void CloneBuyingDetails()
        {
            // Copies the buying values into a separate PurchasedItem, so later edits to the record
            // leave the snapshot unchanged. The snapshot is kept until the next clone.
            var details = BusinessObject.PurchasedItem;
            _buyingCopy = new Data.PurchasedItem
            {
                BuyingUnitOfMeasure = details.BuyingUnitOfMeasure,
                NumberItemsPerBuyingUnit = details.NumberItemsPerBuyingUnit,
                BuyTaxCodeId = details.BuyTaxCodeId,
                RestockingAlertLevel = details.RestockingAlertLevel,
                SupplierId = details.SupplierId,
                DefaultReorderQuantity = details.DefaultReorderQuantity
            };
        }

        public void CloneSellingDetails()
        {
            var details = BusinessObject.SoldItem;
            // The price matrix lines are copied into new line objects, so edits to the matrix
            // after the clone do not reach the snapshot.
            _sellingCopy = new Data.SoldItem
            {
                BaseSellingPrice = details.BaseSellingPrice,
                SellingUnitOfMeasure = details.SellingUnitOfMeasure,
                NumberItemsPerSellingUnit = details.NumberItemsPerSellingUnit,
                SellTaxCodeId = details.SellTaxCodeId,
                IsInclusive = details.IsInclusive,
                TaxBasisPriceLevelId = details.TaxBasisPriceLevelId,
                CalcSalesTaxOn = details.CalcSalesTaxOn,
                PriceMatrix = details.PriceMatrix.Select(l => (IPriceMatrixLine)new Data.PriceMatrixLine { PriceLevelId = l.PriceLevelId, Quantity = l.Quantity, PriceForQuantity = l.PriceForQuantity }).ToList()
            };
        }

        public void CloneInventoryDetails()
        {
            var details = BusinessObject.InventoriedItem;
            // ItemAutoBuild is carried over as the same object, so changes made to it afterwards
            // also show in the copy.
            _inventoryCopy = new Data.InventoriedItem
            {
                MinimumLevelForReinventoryAlert = details.MinimumLevelForReinventoryAlert,
                DefaultReorderQuantity = details.DefaultReorderQuantity,
                ItemAutoBuild = details.ItemAutoBuild
            };
        }

        /// <summary>
        /// Writes the snapshot back into the record and then drops the cached facade, so the next
        /// read rebuilds it from the restored values.
        /// </summary>
        private void RestoreBuyingDetails()
        {
            var details = BusinessObject.PurchasedItem;
            details.BuyingUnitOfMeasure = _buyingCopy.BuyingUnitOfMeasure;
            details.NumberItemsPerBuyingUnit = _buyingCopy.NumberItemsPerBuyingUnit;
            details.BuyTaxCodeId = _buyingCopy.BuyTaxCodeId;
            details.RestockingAlertLevel = _buyingCopy.RestockingAlertLevel;
            details.SupplierId = _buyingCopy.SupplierId;
            details.DefaultReorderQuantity = _buyingCopy.DefaultReorderQuantity;
            _purchasedItem = null;
            OnPropertyChanged(nameof(PurchasedItem));
        }

        private void RestoreSellingDetails()
        {
            var details = BusinessObject.SoldItem;
            details.BaseSellingPrice = _sellingCopy.BaseSellingPrice;
            details.SellingUnitOfMeasure = _sellingCopy.SellingUnitOfMeasure;
            details.NumberItemsPerSellingUnit = _sellingCopy.NumberItemsPerSellingUnit;
            details.SellTaxCodeId = _sellingCopy.SellTaxCodeId;
            details.IsInclusive = _sellingCopy.IsInclusive;
            details.TaxBasisPriceLevelId = _sellingCopy.TaxBasisPriceLevelId;
            details.CalcSalesTaxOn = _sellingCopy.CalcSalesTaxOn;
            // The matrix is emptied before refilling, so lines added since the clone are removed
            // and the result equals the snapshot. The snapshot's own line objects are added back.
            details.PriceMatrix.Clear();
            foreach (var line in _sellingCopy.PriceMatrix)
            {
                details.PriceMatrix.Add(line);
            }
            // Rebuilds the selling facade so that it shows the restored matrix, keeping its IsNew
            // flag.
            ReinitialiseSoldItem();
        }

        private void RestoreInventoryDetails()
        {
            var details = BusinessObject.InventoriedItem;
            details.MinimumLevelForReinventoryAlert = _inventoryCopy.MinimumLevelForReinventoryAlert;
            details.DefaultReorderQuantity = _inventoryCopy.DefaultReorderQuantity;
            details.ItemAutoBuild = _inventoryCopy.ItemAutoBuild;
            _inventoriedItem = null;
            OnPropertyChanged(nameof(InventoriedItem));
        }

        private UIAccount Account(int? id)
        {
            IAccount account;
            // Returns null when there is no id, no context, or no account with that id among the
            // context's reference objects.
            return id.HasValue && Context != null && Context.TryGetReferenceObject(id.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
        }

        /// <summary>The account purchases go to: cost of sales for an inventoried item that is sold, else expense.</summary>
        public UIAccount BuyAcct
        {
            // Reads BuyAcctId, but writes go to a different field depending on the item's flags.
            // Example: an inventoried, sold item stores the value as its cost of sales account;
            // any other item stores it as its expense account. The chosen property raises its own
            // notice as well as BuyAcct.
            get { return Account(BusinessObject.BuyAcctId); }
            set
            {
                if (BusinessObject.IsInventory && BusinessObject.IsSold)
                {
                    CostOfSalesAccount = value;
                }
                else
                {
                    ExpenseAccount = value;
                }
                OnPropertyChanged(nameof(BuyAcct));
            }
        }

        public UIAccount SellAcct
        {
            // This is an alias of IncomeAccount, so setting it raises notices under both names.
            get { return IncomeAccount; }
            set { IncomeAccount = value; OnPropertyChanged(nameof(SellAcct)); }
        }

        public UIAccount ExpenseAccount
        {
            get { return Account(BusinessObject.ExpenseAccountId); }
            // value?.Id means assigning null clears the stored account id.
            set { BusinessObject.ExpenseAccountId = value?.Id; OnPropertyChanged(nameof(ExpenseAccount)); }
        }

        public UIAccount CostOfSalesAccount
        {
            get { return Account(BusinessObject.CostOfSalesAccountId); }
            set { BusinessObject.CostOfSalesAccountId = value?.Id; OnPropertyChanged(nameof(CostOfSalesAccount)); }
        }

        public UIAccount IncomeAccount
        {
            get { return Account(BusinessObject.IncomeAccountId); }
            set { BusinessObject.IncomeAccountId = value?.Id; OnPropertyChanged(nameof(IncomeAccount)); }
        }

        /// <summary>The asset account the item's stock value is kept in.</summary>
        public UIAccount InventoryAccount
        {
            get { return Account(BusinessObject.InventoriedAcctId); }
            set { BusinessObject.InventoriedAcctId = value?.Id; OnPropertyChanged(nameof(InventoryAccount)); }
        }

        public UIAccount InventoriedAcct
        {
            // This is an alias of InventoryAccount, so setting it raises notices under both names.
            get { return InventoryAccount; }
            set { InventoryAccount = value; OnPropertyChanged(nameof(InventoriedAcct)); }
        }

        private string CustomField(int index)
        {
            // Custom field values are matched by their zero-based Index. When no value is stored,
            // the result is null.
            return BusinessObject.CustomFieldValues.FirstOrDefault(v => v.Index == index)?.Value;
        }

        private void SetCustomField(int index, string value)
        {
            // The entry for an index is created on the first write. Writing null stores null in it
            // rather than removing the entry.
            var field = BusinessObject.CustomFieldValues.FirstOrDefault(v => v.Index == index);
            if (field == null)
            {
                field = new Data.CustomFieldValue { Index = index };
                BusinessObject.CustomFieldValues.Add(field);
            }
            field.Value = value;
        }

        /// <summary>
        /// The three properties map to indexes 0, 1 and 2.
        /// </summary>
        public string CustomFieldValue1
        {
            get { return CustomField(0); }
            set { SetCustomField(0, value); OnPropertyChanged(nameof(CustomFieldValue1)); }
        }

        public string CustomFieldValue2
        {
            get { return CustomField(1); }
            set { SetCustomField(1, value); OnPropertyChanged(nameof(CustomFieldValue2)); }
        }

        public string CustomFieldValue3
        {
            get { return CustomField(2); }
            set { SetCustomField(2, value); OnPropertyChanged(nameof(CustomFieldValue3)); }
        }

        /// <summary>The names of the item custom fields, as the company file sets them.</summary>
        public IList<string> CustomFields { get; private set; } = new List<string>();

        /// <summary>The three item custom lists.</summary>
        public IList<UICustomList> CustomLists { get; private set; } = new List<UICustomList>();

        /// <summary>The values that can be picked from the item custom lists.</summary>
        public IList<UICustomListValue> AvailableCustomListValues { get; private set; } = new List<UICustomListValue>();

        /// <summary>The custom list values picked for the item.</summary>
        public IList<UICustomListValue> CustomListValues { get; } = new BindingList<UICustomListValue>();

        private UICustomListValue CustomListValue(int listIndex)
        {
            // A value belongs to a slot through its parent list's ListIndex; values without a
            // parent list never match.
            return CustomListValues.FirstOrDefault(v => v.ParentCustomList != null && v.ParentCustomList.ListIndex == listIndex);
        }

        /// <summary>Puts the value in the place of the list's current one, in the record's value ids as well.</summary>
        private void SetCustomListValue(int listIndex, UICustomListValue value)
        {
            // Removes the slot's current value from the facade list and from the record's ids, so
            // each list keeps at most one picked value. Assigning null only clears the slot.
            var current = CustomListValue(listIndex);
            if (current != null)
            {
                CustomListValues.Remove(current);
                BusinessObject.CustomListValues.Remove(current.Id);
            }
            if (value != null)
            {
                CustomListValues.Add(value);
                BusinessObject.CustomListValues.Add(value.Id);
            }
        }

        public UICustomListValue CustomListValue1
        {
            get { return CustomListValue(0); }
            set { SetCustomListValue(0, value); OnPropertyChanged(nameof(CustomListValue1)); }
        }

        public UICustomListValue CustomListValue2
        {
            get { return CustomListValue(1); }
            set { SetCustomListValue(1, value); OnPropertyChanged(nameof(CustomListValue2)); }
        }

        public UICustomListValue CustomListValue3
        {
            get { return CustomListValue(2); }
            set { SetCustomListValue(2, value); OnPropertyChanged(nameof(CustomListValue3)); }
        }

        public void InjectCustomFields(IEnumerable<string> customFields)
        {
            // A null input becomes an empty list. ToList copies the names, so later changes to the
            // source do not show here.
            CustomFields = customFields?.ToList() ?? new List<string>();
            OnPropertyChanged(nameof(CustomFields));
        }

        public void InjectCustomLists(IEnumerable<ICustomList> customLists)
        {
            // Each list is wrapped through BuildUIObject; a null input yields no lists.
            CustomLists = (customLists ?? Enumerable.Empty<ICustomList>()).Select(l => BuildUIObject<ICustomList, UICustomList>(l)).ToList();
            OnPropertyChanged(nameof(CustomLists));
        }

        /// <summary>Takes the values of the item custom lists; those the record holds become its picked values.</summary>
        public void InjectCustomListValues(IEnumerable<ICustomListValue> customListValues)
        {
            // The available values are rebuilt first because the picked values are taken from
            // them. A record id with no matching available value stays in the record but is not
            // shown.
            AvailableCustomListValues = (customListValues ?? Enumerable.Empty<ICustomListValue>()).Select(v => BuildUIObject<ICustomListValue, UICustomListValue>(v)).ToList();
            CustomListValues.Clear();
            foreach (var value in AvailableCustomListValues.Where(v => BusinessObject.CustomListValues.Contains(v.Id)))
            {
                CustomListValues.Add(value);
            }
            OnPropertyChanged(nameof(CustomListValues));
        }

        public UIItemImage uiItemImage { get; set; }

        public void InjectItemImage(IItemImage image)
        {
            // The image facade replaces any earlier one; this is the only place in this class that
            // sets it.
            uiItemImage = BuildUIObject<IItemImage, UIItemImage>(image);
            OnPropertyChanged(nameof(uiItemImage));
        }

        public IList<IPriceLevel> PriceLevels { get; private set; } = new List<IPriceLevel>();

        public void InjectPriceLevel(IEnumerable<IPriceLevel> priceLevels)
        {
            // Sorted by Index so that a level's list position follows its index; null gives an
            // empty list.
            PriceLevels = priceLevels?.OrderBy(l => l.Index).ToList() ?? new List<IPriceLevel>();
            OnPropertyChanged(nameof(PriceLevels));
        }

        /// <summary>
        /// The stock figures are set only through the Inject methods. AverageCost is CurrentValue
        /// divided by OnHandQuantity: 150 over 12 units gives 12.5, and 0 units gives 0 instead of
        /// a division by zero. Injecting either figure raises no notice for AverageCost.
        /// </summary>
        public double OnHandQuantity { get; private set; }

        public double OnOrderQuantity { get; private set; }

        public double CommittedQuantity { get; private set; }

        public decimal CurrentValue { get; private set; }

        /// <summary>What each unit on hand is worth on average.</summary>
        public decimal AverageCost => OnHandQuantity == 0 ? 0m : CurrentValue / (decimal)OnHandQuantity;

        public void InjectOnHandQuantity(double quantity)
        {
            OnHandQuantity = quantity;
            OnPropertyChanged(nameof(OnHandQuantity));
        }

        public void InjectOnOrderQuantity(double quantity)
        {
            OnOrderQuantity = quantity;
            OnPropertyChanged(nameof(OnOrderQuantity));
        }

        public void InjectOnCommittedQuantity(double quantity)
        {
            CommittedQuantity = quantity;
            OnPropertyChanged(nameof(CommittedQuantity));
        }

        public void InjectCurrentValue(decimal value)
        {
            CurrentValue = value;
            OnPropertyChanged(nameof(CurrentValue));
        }

        /// <summary>The year whose monthly history is shown; setting it reads that year's history.</summary>
        public int HistoryYear
        {
            get { return _historyYear; }
            set
            {
                // The year must be stored before loading, because LoadHistoryLines filters on
                // _historyYear.
                _historyYear = value;
                LoadHistoryLines();
                OnPropertyChanged(nameof(HistoryYear));
            }
        }

        /// <summary>The item's bought and sold totals by month of the history year; months with nothing stored are dummies.</summary>
        public BindingList<UIItemRegister> HistoryLines { get; } = new BindingList<UIItemRegister>();

        private void LoadHistoryLines()
        {
            HistoryLines.Clear();
            // A new item, or an item with no context, reads nothing, so all twelve months become
            // dummies. Otherwise every register is fetched and then filtered in memory by item id
            // and year.
            var stored = IsNew || Context == null ? new List<IItemRegister>() :
                Context.CreateService<IIntItemRegisterService>().GetAllItems().Where(r => r.ItemId == Id && r.Year == _historyYear).ToList();
            // There is always one line per month, 1 to 12. Example: with registers for March and
            // July only, the other ten months get dummy lines.
            for (var month = 1; month <= 12; month++)
            {
                var register = stored.FirstOrDefault(r => r.Month == month);
                // A dummy line wraps a new register carrying the item, year and month, and is
                // marked with IsDummy.
                var line = register != null ? new UIItemRegister(register) : new UIItemRegister(new Data.ItemRegister { ItemId = Id, Year = _historyYear, Month = month }) { IsDummy = true };
                // The context is passed on even when it is null.
                line.SetContext(Context);
                HistoryLines.Add(line);
            }
        }

        public string ItemNumber
        {
            get { return BusinessObject.ItemNumber; }
            set { BusinessObject.ItemNumber = value; OnPropertyChanged(nameof(ItemNumber)); }
        }

        public string ItemName
        {
            get { return BusinessObject.ItemName; }
            set { BusinessObject.ItemName = value; OnPropertyChanged(nameof(ItemName)); }
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set { BusinessObject.Description = value; OnPropertyChanged(nameof(Description)); }
        }

        public bool IsInactive
        {
            get { return BusinessObject.IsInactive; }
            set { BusinessObject.IsInactive = value; OnPropertyChanged(nameof(IsInactive)); }
        }

        public bool IsSold
        {
            get { return BusinessObject.IsSold; }
            set
            {
                // The flag is set first, and only then is the snapshot restored when one exists.
                // Each time the flag turns on, the edits made since the clone are overwritten.
                // Turning the flag off leaves the details as they are.
                BusinessObject.IsSold = value;
                if (value && _sellingCopy != null)
                {
                    RestoreSellingDetails();
                }
                OnPropertyChanged(nameof(IsSold));
            }
        }

        public bool IsBought
        {
            get { return BusinessObject.IsBought; }
            set
            {
                // As with IsSold: turning buying on restores the buying snapshot if one exists,
                // which rebuilds PurchasedItem.
                BusinessObject.IsBought = value;
                if (value && _buyingCopy != null)
                {
                    RestoreBuyingDetails();
                }
                OnPropertyChanged(nameof(IsBought));
            }
        }

        public bool IsInventory
        {
            get { return BusinessObject.IsInventory; }
            set
            {
                // Turning inventory on restores the inventory snapshot if one exists, which
                // rebuilds InventoriedItem.
                BusinessObject.IsInventory = value;
                if (value && _inventoryCopy != null)
                {
                    RestoreInventoryDetails();
                }
                OnPropertyChanged(nameof(IsInventory));
            }
        }

        /// <summary>The inventory account a bought inventoried item goes to.</summary>
        public int? InventoryAccountId => BusinessObject.InventoriedAcctId;

        /// <summary>
        /// This is the id that the BuyAcct getter resolves; it is read from the record as stored.
        /// </summary>
        public int? BuyAcctId => BusinessObject.BuyAcctId;
    }
}
