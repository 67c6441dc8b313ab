/*
 * Lists the item movements posted by one receive-items event and reports them as inventory
 * transactions.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The stock movements of a receipt of items, each in the pool of the location it was received at.</summary>
    public class InventoryTransactionService : IInventoryTransactionService
    {
        private readonly CompanyFileDatabase _database;

        public InventoryTransactionService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IInventoryTransaction> GetTransactionsByEventId(int eventId)
        {
            // Movements with no location are reported under the primary location's id, or under 0
            // when there is no primary location.
            var primary = _database.Table<Location>().FirstOrDefault(l => l.IsPrimary)?.Id ?? 0;
            // Movements are matched by the reference string ReceiveItemEventService.Reference
            // builds from the event id, not by the id itself.
            return _database.Table<ItemMovement>().Where(m => m.Reference == ReceiveItemEventService.Reference(eventId))
                .Select(m => new InventoryTransaction { ItemId = m.ItemId, InventoryPoolId = m.LocationId ?? primary, Quantity = m.Quantity }).ToList();
        }
    }
}
