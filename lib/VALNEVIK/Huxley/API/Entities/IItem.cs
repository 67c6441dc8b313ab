using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An inventory or service item.</summary>
    public interface IItem : IAggregateRoot
    {
        string ItemNumber { get; set; }
        string ItemName { get; set; }
        string Description { get; set; }
        bool IsInactive { get; set; }
        bool IsSold { get; set; }
        bool IsBought { get; set; }
        bool IsInventory { get; set; }
        int? PrimarySupplierId { get; set; }
        string SupplierItemNumber { get; set; }
        bool IsPurchased { get; }
        bool IsInventoried { get; }
        int? ExpenseAccountId { get; set; }
        int? CostOfSalesAccountId { get; set; }
        int? IncomeAccountId { get; set; }
        int? InventoriedAcctId { get; set; }
        /// <summary>The account purchases of the item go to: cost of sales for an inventoried item that is sold, else expense.</summary>
        int? BuyAcctId { get; }
        int? SellAcctId { get; }
        bool UseItemDescriptionOnSalesPurchases { get; set; }
        IList<ICustomFieldValue> CustomFieldValues { get; }
        IList<int> CustomListValues { get; }
        IPurchasedItem PurchasedItem { get; }
        ISoldItem SoldItem { get; }
        IInventoriedItem InventoriedItem { get; }
    }
}
