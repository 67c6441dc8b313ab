using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the auto-build screen: the items that can be built from their components.</summary>
    public class AutoBuildItemContext : UIContext
    {
        public AutoBuildItemContext(IUIContext session) : base(session)
        {
        }

        /// <summary>Every active inventoried item with components to build it from.</summary>
        public IEnumerable<IAutoBuildItemSummary> GetAutoBuildItemSummary()
        {
            return GetAutoBuildItemSummary(null);
        }

        /// <summary>The given items that can be built, or all such items when none are given; none to build yet, at the primary location.</summary>
        public IEnumerable<IAutoBuildItemSummary> GetAutoBuildItemSummary(IList<int> itemIds)
        {
            var primary = Database.Table<Location>().FirstOrDefault(l => l.IsPrimary)?.Id ?? 0;
            var movements = Database.Table<ItemMovement>().ToList();
            return Database.Table<Item>()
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
    }
}
