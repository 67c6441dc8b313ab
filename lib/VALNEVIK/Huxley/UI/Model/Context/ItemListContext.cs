/*
 * Builds the items list by scanning every item in the file. It keeps those whose description,
 * supplier item number and primary supplier name each contain the given text, ignoring case. An
 * empty or null search text lets every item through for that field.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the items list: reads the items with their advanced search criteria.</summary>
    public class ItemListContext : UIContext
    {
        public ItemListContext(IUIContext session) : base(session)
        {
        }

        public ItemListContainer GetItemListContainer(ItemType itemType, string description, string primarySupplier, string suppItemNumber)
        {
            // Supplier names keyed by card id, preferring company name over name, and an empty
            // string when both are null.
            var suppliers = Database.Table<Card>().ToDictionary(c => c.Id, c => c.CompanyName ?? c.Name ?? string.Empty);
            // An item with no primary supplier, or whose card is not in the table, has a null
            // supplier name, so it passes only an empty primarySupplier search.
            var items = Database.Table<Item>()
                .Where(i => Matches(i.Description, description) && Matches(i.SupplierItemNumber, suppItemNumber) &&
                    Matches(i.PrimarySupplierId.HasValue && suppliers.ContainsKey(i.PrimarySupplierId.Value) ? suppliers[i.PrimarySupplierId.Value] : null, primarySupplier))
                .Select(i => (IItemSummary)new ItemSummary
                {
                    Id = i.Id,
                    ItemNumber = i.ItemNumber,
                    ItemName = i.ItemName,
                    IsActive = !i.IsInactive,
                    IsSold = i.IsSold,
                    IsBought = i.IsBought,
                    IsInventoried = i.IsInventory
                })
                .ToList();
            return new ItemListContainer(items);
        }

        /// <summary>
        /// For example, the search "bolt" matches "Hex Bolts". A null value counts as empty, so it
        /// matches only an empty search.
        /// </summary>
        private static bool Matches(string value, string search)
        {
            return string.IsNullOrEmpty(search) || (value ?? string.Empty).IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
