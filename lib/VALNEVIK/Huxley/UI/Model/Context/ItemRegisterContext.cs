/*
 * Lists item movements for the item register. It reads the movements of one item, or of all items
 * when itemId is null, and shows those dated from fromDate to toDate inclusive. Alongside them it
 * returns the total amount and quantity of every movement up to toDate, earlier ones included.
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
    /// <summary>The session of the item register: reads the posted item movements.</summary>
    public class ItemRegisterContext : UIContext
    {
        public ItemRegisterContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public ItemRegisterContext(IUIContext session) : base(session)
        {
        }

        /// <summary>Movements dated in the range, oldest first, of one item or of all when no item is given.</summary>
        public ItemRegisterListContainer GetItemRegisterList(DateTime fromDate, DateTime toDate, int? itemId)
        {
            var items = Database.Table<Item>().ToDictionary(i => i.Id);
            var movements = Database.Table<ItemMovement>().Where(m => itemId == null || m.ItemId == itemId).ToList();
            // Movements on the same date are ordered by Id so rows come out in a stable order. A
            // movement whose item is not in the table shows null number and name.
            var rows = movements.Where(m => m.Date >= fromDate && m.Date <= toDate)
                .OrderBy(m => m.Date).ThenBy(m => m.Id)
                .Select(m => (IItemRegisterSummary)new ItemRegisterSummary
                {
                    Date = m.Date,
                    ItemId = m.ItemId,
                    ItemNumber = items.ContainsKey(m.ItemId) ? items[m.ItemId].ItemNumber : null,
                    ItemName = items.ContainsKey(m.ItemId) ? items[m.ItemId].ItemName : null,
                    Reference = m.Reference,
                    Memo = m.Memo,
                    Quantity = m.Quantity,
                    Amount = m.Amount
                })
                .ToList();
            // The totals ignore fromDate. For example, 10 received in January and 4 sold in
            // February give a February register with one row and a quantity total of 6.
            var upToEnd = movements.Where(m => m.Date <= toDate).ToList();
            return new ItemRegisterListContainer(rows, upToEnd.Sum(m => m.Amount), upToEnd.Sum(m => m.Quantity));
        }
    }
}
