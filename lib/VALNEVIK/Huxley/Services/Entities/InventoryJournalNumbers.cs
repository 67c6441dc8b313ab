using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Inventory adjustments, builds and moves share one run of inventory journal numbers, IJ000001 on.</summary>
    public static class InventoryJournalNumbers
    {
        private const string Prefix = "IJ";

        public static string Next(CompanyFileDatabase database)
        {
            var numbers = database.Table<InventoryAdjustment>().Select(r => r.EventId)
                .Concat(database.Table<BuildItem>().Select(r => r.EventId))
                .Concat(database.Table<InventoryMove>().Select(r => r.EventId))
                .Where(e => e != null && e.StartsWith(Prefix) && e.Length > Prefix.Length && e.Skip(Prefix.Length).All(char.IsDigit))
                .Select(e => int.Parse(e.Substring(Prefix.Length)));
            return Prefix + (numbers.DefaultIfEmpty(0).Max() + 1).ToString("D6");
        }
    }
}
