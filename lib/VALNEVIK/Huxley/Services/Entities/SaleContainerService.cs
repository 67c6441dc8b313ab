/*
 * Finds which inventoried items an invoice would oversell. IsNegativeInventory builds the list and
 * reports whether it has any entry. Each entry is an item whose ordered units exceed the units on
 * hand, and every entry is marked for back order.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Compares the units an invoice ships of each inventoried item with what is on hand (what a
    /// stored invoice took already counted back in); the shortfall of each item is listed.
    /// </summary>
    public class SaleContainerService : ISaleContainerService
    {
        private readonly CompanyFileDatabase _database;

        public SaleContainerService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public bool IsNegativeInventory(int saleId, bool isNew, List<SaleEventItemLineObject> itemLines, out IEnumerable<IBackOrderListSummary> backOrderList)
        {
            backOrderList = GetBuildBuyOrBackOrderList(saleId, isNew, itemLines);
            return backOrderList.Any();
        }

        public IEnumerable<IBackOrderListSummary> GetBuildBuyOrBackOrderList(int saleId, bool isNew, List<SaleEventItemLineObject> itemLines)
        {
            // A new invoice counts nothing back in; an unknown id acts the same.
            var stored = isNew ? null : _database.Table<SaleEvent>().FirstOrDefault(s => s.Id == saleId);
            var movements = _database.Table<ItemMovement>();
            var items = _database.Table<Item>();
            // Lines of one item are grouped so their quantities add up against a single on-hand
            // figure.
            return itemLines.Where(l => l.IsItemInventoried && l.ItemLine.ItemId.HasValue)
                .GroupBy(l => l.ItemLine.ItemId.Value)
                .Select(g =>
                {
                    // On hand is the sum of the item's movements plus what the stored invoice
                    // took: movements of 5 and 2 already on the invoice, against 10 wanted, leave
                    // 3 short.
                    var onHand = (decimal)movements.Where(m => m.ItemId == g.Key).Sum(m => m.Quantity)
                                 + (stored?.Lines.Where(l => l.ItemId == g.Key).Sum(l => l.Quantity) ?? 0);
                    // Location comes from the item's first line, and only items with a positive
                    // shortfall are kept.
                    return new BackOrderListSummary
                    {
                        ItemId = g.Key,
                        ItemName = items.FirstOrDefault(i => i.Id == g.Key)?.ItemName,
                        LocationId = g.First().Location?.Id,
                        Quantity = g.Sum(l => l.ItemLine.Quantity) - onHand,
                        Action = BackOrderListAction.BackOrder
                    };
                })
                .Where(s => s.Quantity > 0)
                .ToList();
        }
    }
}
