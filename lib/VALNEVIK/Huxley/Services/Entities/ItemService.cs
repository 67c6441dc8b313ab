/*
 * Stores items and checks their number and use on save. It warns before deleting an item that has
 * history and removes the item's pictures and monthly registers when it is deleted.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class ItemService : StoreService<IItem, Item>, IItemService, IIntItemService
    {
        public string GetItemNumberByItemId(int itemId)
        {
            // Null when no item has that id.
            return Records.FirstOrDefault(i => i.Id == itemId)?.ItemNumber;
        }

        public ItemService(CompanyFileDatabase database) : base(database)
        {
        }

        public IItemAutoBuild GetNewItemAutoBuild()
        {
            return new ItemAutoBuild();
        }

        /// <summary>An item with stock movements or monthly history asks before it goes.</summary>
        protected override IEnumerable<IValidationResult> ValidateDelete(IItem item)
        {
            // This is a warning, not an error, so the delete can still go ahead once confirmed.
            // Either a stock movement or a monthly register row for the item is enough to raise
            // it.
            if (Database.Table<ItemMovement>().Any(m => m.ItemId == item.Id) || Database.Table<ItemRegister>().Any(r => r.ItemId == item.Id))
            {
                yield return new ValidationResult(Severity.Warning, nameof(IItem.ItemNumber), "This item has been used in transactions. Delete it anyway?");
            }
        }

        /// <summary>The item's picture and monthly history go with it.</summary>
        protected override void OnDeleting(Item record)
        {
            // Rows are collected with ToList before removal, so the table is not changed while it
            // is being enumerated.
            foreach (var image in Database.Table<StoredItemImage>().Where(i => i.ItemId == record.Id).ToList())
            {
                Database.Table<StoredItemImage>().Remove(image);
            }
            foreach (var register in Database.Table<ItemRegister>().Where(r => r.ItemId == record.Id).ToList())
            {
                Database.Table<ItemRegister>().Remove(register);
            }
        }

        protected override IEnumerable<IValidationResult> Validate(IItem item)
        {
            // A number made only of spaces counts as missing. The uniqueness check runs only when
            // a number is present, compares exact strings and skips the item's own record by id.
            if (string.IsNullOrWhiteSpace(item.ItemNumber))
            {
                yield return new ValidationResult(Severity.Error, nameof(IItem.ItemNumber), "An item needs an item number.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.ItemNumber == item.ItemNumber))
            {
                yield return new ValidationResult(Severity.Error, nameof(IItem.ItemNumber), "Another item has this item number.");
            }
            // At least one of the three flags must be set; with all three off the item is refused.
            if (!item.IsSold && !item.IsBought && !item.IsInventory)
            {
                yield return new ValidationResult(Severity.Error, nameof(IItem.IsSold), "An item must be bought, sold or inventoried.");
            }
        }
    }
}
