using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class PresentationBusinessInsightsService : IPresentationBusinessInsightsService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationBusinessInsightsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>By account, the bank feed transactions dated in the range that are not yet allocated.</summary>
        public Dictionary<int, int> GetUnallocatedTransactionCounts(DateTime dateFrom, DateTime dateTo, List<int> accountIds)
        {
            return _database.Table<BankFeedTransaction>()
                .Where(t => !t.IsAllocated && accountIds.Contains(t.AccountId) && t.Date >= dateFrom && t.Date <= dateTo)
                .GroupBy(t => t.AccountId)
                .ToDictionary(g => g.Key, g => g.Count());
        }
    }
}
