/*
 * Holds an item record that also serves as several read-only lookup views. Explicit interface
 * members map each view's names onto the same stored fields, so one object answers item,
 * purchased-item, activity and copy-from queries. The nested purchased, sold and inventoried parts
 * and the custom field lists start as fresh instances, never null on construction.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enum.Common;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Item : IItem, IItemLookup, VALNEVIK.Huxley.Presentation.API.PresentationEntities.IPurchasedItemLookup, IItemActivityLookup, IItemCopyFromSummary
    {
        public int Id { get; set; }
        /// <summary>
        /// True exactly while Id is still zero, the int default.
        /// </summary>
        public bool IsNew => Id == 0;
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public string Description { get; set; }
        public bool IsInactive { get; set; }
        public bool IsSold { get; set; }
        public bool IsBought { get; set; }
        public bool IsInventory { get; set; }
        /// <summary>
        /// Aliases that always follow IsBought and IsInventory; they have no storage of their own.
        /// </summary>
        public bool IsPurchased => IsBought;
        public bool IsInventoried => IsInventory;
        public int? PrimarySupplierId { get; set; }
        int VALNEVIK.Huxley.Presentation.API.PresentationEntities.IPurchasedItemLookup.ItemId => Id;
        int? VALNEVIK.Huxley.Presentation.API.PresentationEntities.IPurchasedItemLookup.SupplierId => PrimarySupplierId;
        public string SupplierItemNumber { get; set; }
        public int? ExpenseAccountId { get; set; }
        public int? CostOfSalesAccountId { get; set; }
        public int? IncomeAccountId { get; set; }
        public int? InventoriedAcctId { get; set; }
        /// <summary>
        /// Uses cost of sales only when the item is both inventoried and sold, and the expense
        /// account otherwise. For example, IsInventory true with IsSold false gives
        /// ExpenseAccountId.
        /// </summary>
        public int? BuyAcctId => IsInventory && IsSold ? CostOfSalesAccountId : ExpenseAccountId;
        public int? SellAcctId => IncomeAccountId;
        public bool UseItemDescriptionOnSalesPurchases { get; set; }
        public IList<ICustomFieldValue> CustomFieldValues { get; set; } = new List<ICustomFieldValue>();
        public IList<int> CustomListValues { get; set; } = new List<int>();
        public IPurchasedItem PurchasedItem { get; set; } = new PurchasedItem();
        public ISoldItem SoldItem { get; set; } = new SoldItem();
        public IInventoriedItem InventoriedItem { get; set; } = new InventoriedItem();
        string IItemActivityLookup.Identifier => ItemNumber;
        /// <summary>
        /// The activity view inverts IsInactive and counts an item as chargeable exactly when it is
        /// sold.
        /// </summary>
        bool IItemActivityLookup.IsActive => !IsInactive;
        bool IItemActivityLookup.Chargeable => IsSold;
        /// <summary>
        /// This view always reports the Item billing type.
        /// </summary>
        TimeBillingSaleType IItemActivityLookup.TimeBillingType => TimeBillingSaleType.Item;
    }
}
