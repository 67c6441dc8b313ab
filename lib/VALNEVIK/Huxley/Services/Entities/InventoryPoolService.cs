/*
 * Answers stock questions straight from the item movement table, treating a pool's id as the id of
 * its location.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class InventoryPoolService : IInventoryPoolService, IIntInventoryPoolService
    {
        private readonly CompanyFileDatabase _database;

        public InventoryPoolService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public bool HasOpenInventoryPool(InventoryPoolType poolType)
        {
            return _database.Table<InventoryPool>().Any(p => p.PoolType == poolType && p.IsOpen);
        }

        /// <summary>
        /// Pool ids and location ids are the same number here, matching
        /// InventoryTransactionService, which reports a movement's location id as its pool id.
        /// </summary>
        public int GetLocationIdByInventoryPoolId(int inventoryPoolId)
        {
            return inventoryPoolId;
        }

        public decimal GetQuantityOnHandByItemAndLocation(int itemId, int locationId)
        {
            // Movements with no location count toward the primary location; with no primary
            // location they match no location at all. For example, +10 with no location and -3 at
            // the primary give 7 for the primary.
            var primary = _database.Table<Location>().FirstOrDefault(l => l.IsPrimary)?.Id;
            return (decimal)_database.Table<ItemMovement>().Where(m => m.ItemId == itemId && (m.LocationId ?? primary) == locationId).Sum(m => m.Quantity);
        }

        /// <summary>Whether any item's posted movements leave less than nothing on hand.</summary>
        public bool HasNegativeInventory()
        {
            // Quantities are summed per item across all locations, so one location below zero is
            // offset by another above it.
            return _database.Table<ItemMovement>().GroupBy(m => m.ItemId).Any(g => g.Sum(m => m.Quantity) < 0);
        }
    }
}
