using System;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Inventory figures read from the posted item movements.</summary>
    public class PresentationInventoryService : IPresentationInventoryService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationInventoryService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The item's inventory value before the date: the sum of its movements dated earlier.</summary>
        public decimal GetItemBeginningBalance(int itemId, DateTime dateFrom)
        {
            return _database.Table<ItemMovement>().Where(m => m.ItemId == itemId && m.Date < dateFrom).Sum(m => m.Amount);
        }
    }
}
