using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enum.Common;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Item : IItem, IItemLookup, IItemActivityLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string ItemNumber { get; set; }
        public string ItemName { get; set; }
        public string Description { get; set; }
        public bool IsInactive { get; set; }
        public bool IsSold { get; set; }
        public bool IsBought { get; set; }
        public bool IsInventory { get; set; }
        public bool IsPurchased => IsBought;
        public bool IsInventoried => IsInventory;
        public int? PrimarySupplierId { get; set; }
        public string SupplierItemNumber { get; set; }
        string IItemActivityLookup.Identifier => ItemNumber;
        bool IItemActivityLookup.IsActive => !IsInactive;
        bool IItemActivityLookup.Chargeable => IsSold;
        TimeBillingSaleType IItemActivityLookup.TimeBillingType => TimeBillingSaleType.Item;
    }
}
