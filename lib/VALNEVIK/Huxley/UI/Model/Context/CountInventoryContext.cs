using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the count inventory screen: the rows to count, narrowed by the item and
    /// location choices and the zero on hand choice the screen keeps in the session store.
    /// </summary>
    public class CountInventoryContext : UIContext
    {
        // The names the count screen keeps its choices under in the session store.
        private const string ItemFilterKey = "ItemFilter";
        private const string LocationFilterKey = "LocationFilter";
        private const string IncludeZeroOnHandQtyKey = "IncludeZeroOnHandQty";

        public CountInventoryContext(IUIContext session) : base(session)
        {
        }

        /// <summary>
        /// One row per active inventoried item at each location of the file (at the primary location
        /// only while the file has no locations), with its quantity on hand there; items with nothing
        /// on hand only when asked for.
        /// </summary>
        public ICountInventoryContainer GetContainerObject()
        {
            var database = Database;
            var itemFilter = SessionStore.GetObject(ItemFilterKey) as IList<int>;
            var locationFilter = SessionStore.GetObject(LocationFilterKey) as IList<int>;
            var includeZero = SessionStore.Get(IncludeZeroOnHandQtyKey, false);
            var locations = database.Table<Location>().OrderBy(l => l.Identifier).Select(l => l.Id).ToList();
            var primary = database.Table<Location>().FirstOrDefault(l => l.IsPrimary)?.Id ?? 0;
            var movements = database.Table<ItemMovement>().ToList();
            var rows = new List<ICountInventorySummary>();
            foreach (var locationId in locations.Count == 0 ? new List<int> { primary } : locations)
            {
                if (locationFilter != null && locationFilter.Count > 0 && !locationFilter.Contains(locationId))
                {
                    continue;
                }
                foreach (var item in database.Table<Item>().Where(i => i.IsInventory && !i.IsInactive && (itemFilter == null || itemFilter.Count == 0 || itemFilter.Contains(i.Id))))
                {
                    var quantity = movements.Where(m => m.ItemId == item.Id && (m.LocationId ?? primary) == locationId).Sum(m => m.Quantity);
                    if (quantity == 0 && !includeZero)
                    {
                        continue;
                    }
                    rows.Add(new CountInventorySummary
                    {
                        ItemId = item.Id,
                        ItemNumber = item.ItemNumber,
                        ItemName = item.ItemName,
                        LocationId = locationId,
                        OnHand = quantity,
                        InventoriedAccountId = item.InventoriedAcctId
                    });
                }
            }
            return new CountInventoryContainer { CountInventorySummary = rows };
        }
    }
}
