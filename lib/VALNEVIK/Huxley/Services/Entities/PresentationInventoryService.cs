/*
 * Answers inventory questions for item and stock screens from the company file's item history,
 * item movements, items, accounts and locations. Quantities on hand and values are not stored as
 * fields here: each is summed from ItemMovement rows, so an item's stock is the total of all its
 * movement quantities. Several methods load every movement once and filter it per item in memory
 * rather than querying per item. Results are materialised lists or plain flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Reads what transactions an item has been used in, from its monthly history and stock movements.</summary>
    public class PresentationInventoryService : IPresentationInventoryService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationInventoryService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public bool HasSaleTransactionsByItem(int itemId)
        {
            // History rows with zero units and zero amount do not count, so an item with only such
            // rows reports false.
            return _database.Table<ItemRegister>().Any(r => r.ItemId == itemId && (r.SoldUnits != 0 || r.SoldAmount != 0));
        }

        public bool HasPurchaseTransactionsByItem(int itemId)
        {
            return _database.Table<ItemRegister>().Any(r => r.ItemId == itemId && (r.PurchaseUnits != 0 || r.PurchaseAmount != 0));
        }

        /// <summary>The active items other than the given one, in item number order.</summary>
        public IEnumerable<IItemCopyFromSummary> GetItemToCopyFromList(int itemId)
        {
            // The given item is left out so it is not offered as a copy of itself. An id that
            // matches no item leaves every active item in.
            return _database.Table<Item>().Where(i => i.Id != itemId && !i.IsInactive).OrderBy(i => i.ItemNumber).Select(i => (IItemCopyFromSummary)_database.Copy(i)).ToList();
        }

        public IList<int> CheckNewAccount(IList<int?> accountIds)
        {
            var accounts = _database.Table<Account>();
            // Returns the ids that are not an existing detail account: unknown ids and header
            // accounts both come back, nulls are skipped and repeats collapse. Example: {5, null,
            // 5, 9}, where 5 is a header and 9 a detail account, gives {5}.
            return accountIds.Where(id => id.HasValue && !accounts.Any(a => a.Id == id.Value && !a.IsHeader)).Select(id => id.Value).Distinct().ToList();
        }

        public IList<int> CheckNewItem(IList<int> itemIds)
        {
            var items = _database.Table<Item>();
            // Same rule for items: an id comes back, once, unless it names an existing inventory
            // item.
            return itemIds.Where(id => !items.Any(i => i.Id == id && i.IsInventory)).Distinct().ToList();
        }

        /// <summary>The item's inventory value before the date: the sum of its movements dated earlier.</summary>
        public decimal GetItemBeginningBalance(int itemId, DateTime dateFrom)
        {
            // The comparison is strict, so movements dated on dateFrom itself fall outside the
            // beginning balance. With no movements the result is 0.
            return _database.Table<ItemMovement>().Where(m => m.ItemId == itemId && m.Date < dateFrom).Sum(m => m.Amount);
        }

        /// <summary>Stock moved without a location counts at the primary location.</summary>
        public IEnumerable<IMoveItemSummary> GetMoveItemList()
        {
            var locations = _database.Table<Location>().OrderBy(l => l.Identifier).ToList();
            // With no primary location, movements without a location fall to id 0 and match only a
            // location whose Id is 0.
            var primary = locations.FirstOrDefault(l => l.IsPrimary)?.Id ?? 0;
            // All movements are loaded once here and picked out per item in memory below.
            var movements = _database.Table<ItemMovement>().ToList();
            return _database.Table<Item>().Where(i => i.IsInventory && !i.IsInactive).OrderBy(i => i.ItemNumber).Select(i =>
            {
                var itemMovements = movements.Where(m => m.ItemId == i.Id).ToList();
                return (IMoveItemSummary)new MoveItemSummary
                {
                    ItemId = i.Id,
                    ItemNumber = i.ItemNumber,
                    ItemName = i.ItemName,
                    OnHand = (decimal)itemMovements.Sum(m => m.Quantity),
                    Locations = locations.Select(l =>
                    {
                        // Example: movements of 5 at location 2 and 3 with no location, with
                        // primary 1, give 3 at location 1 and 5 at location 2. OnHand is 8.
                        var quantity = (decimal)itemMovements.Where(m => (m.LocationId ?? primary) == l.Id).Sum(m => m.Quantity);
                        return (IMoveItemLocation)new MoveItemLocation { LocationId = l.Identifier, LocationRecordId = l.Id, LocationName = l.Name, LocationQuantityInDB = quantity, LocationQuantity = quantity };
                    }).ToList()
                };
            }).ToList();
        }

        public bool HasInventoryTransactionsByItem(int itemId)
        {
            return _database.Table<ItemMovement>().Any(m => m.ItemId == itemId);
        }

        public IEnumerable<IAutoBuildItemSummary> GetAutoBuildItemSummary(IList<int> itemIds)
        {
            var primary = _database.Table<Location>().FirstOrDefault(l => l.IsPrimary)?.Id ?? 0;
            var movements = _database.Table<ItemMovement>().ToList();
            // A null itemIds takes every active inventory item, while an empty list takes none.
            // Items without an auto-build recipe, or with one that has no components, are dropped.
            return _database.Table<Item>()
                .Where(i => i.IsInventory && !i.IsInactive && (itemIds == null || itemIds.Contains(i.Id)))
                .Where(i => i.InventoriedItem?.ItemAutoBuild != null && i.InventoriedItem.ItemAutoBuild.Components.Count > 0)
                .Select(i => (IAutoBuildItemSummary)new AutoBuildItemSummary
                {
                    ItemId = i.Id,
                    ItemNumber = i.ItemNumber,
                    ItemName = i.ItemName,
                    OnHand = movements.Where(m => m.ItemId == i.Id).Sum(m => m.Quantity),
                    QuantityBuilt = i.InventoriedItem.ItemAutoBuild.QuantityBuilt,
                    LocationId = primary
                }).ToList();
        }

        public IEnumerable<IStockAlertList> GetStockAlertList()
        {
            var movements = _database.Table<ItemMovement>().ToList();
            // Only items with a minimum level set are checked. An item is listed only when on hand
            // falls strictly below that level, so stock equal to the minimum raises no alert.
            return _database.Table<Item>()
                .Where(i => i.IsInventory && !i.IsInactive && i.InventoriedItem?.MinimumLevelForReinventoryAlert != null)
                .Select(i => new StockAlertList
                {
                    Id = i.Id,
                    ItemNumber = i.ItemNumber,
                    ItemName = i.ItemName,
                    OnHand = movements.Where(m => m.ItemId == i.Id).Sum(m => m.Quantity),
                    MinimumLevel = i.InventoriedItem.MinimumLevelForReinventoryAlert.Value,
                    IsOrder = i.IsBought,
                    IsBuild = i.InventoriedItem.ItemAutoBuild != null && i.InventoriedItem.ItemAutoBuild.Components.Count > 0
                })
                .Where(a => a.OnHand < a.MinimumLevel)
                .OrderBy(a => a.ItemNumber)
                .ToList();
        }
    }
}
