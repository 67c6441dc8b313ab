using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Inventory adjustments, builds and moves share one run of inventory journal numbers, IJ000001 on; a number is held by one of them only.</summary>
    public static class InventoryJournalNumbers
    {
        private const string Prefix = "IJ";

        public static string Next(CompanyFileDatabase database)
        {
            var numbers = Held(database).Select(h => h.EventId)
                .Where(e => e != null && e.StartsWith(Prefix) && e.Length > Prefix.Length && e.Skip(Prefix.Length).All(char.IsDigit))
                .Select(e => int.Parse(e.Substring(Prefix.Length)));
            return Prefix + (numbers.DefaultIfEmpty(0).Max() + 1).ToString("D6");
        }

        /// <summary>Whether an adjustment, build or move other than this one (its kind and id) holds the number.</summary>
        public static bool IsUsed(CompanyFileDatabase database, string eventId, Type kind, int id)
        {
            return !string.IsNullOrWhiteSpace(eventId) && Held(database).Any(h => h.EventId == eventId && (h.Kind != kind || h.Id != id));
        }

        private static IEnumerable<(Type Kind, int Id, string EventId)> Held(CompanyFileDatabase database)
        {
            return database.Table<InventoryAdjustment>().Select(r => (typeof(InventoryAdjustment), r.Id, r.EventId))
                .Concat(database.Table<BuildItem>().Select(r => (typeof(BuildItem), r.Id, r.EventId)))
                .Concat(database.Table<InventoryMove>().Select(r => (typeof(InventoryMove), r.Id, r.EventId)));
        }
    }
}
