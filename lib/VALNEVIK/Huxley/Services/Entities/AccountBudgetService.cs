/*
 * Reads and stores account budgets, one record per account, year and month. GetAccountBudgets
 * returns every stored budget after passing it through the database's Copy. Update matches each
 * given budget on that key, adds a record when none exists, and sets its amount.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The accounts' monthly budgets, one amount per account and month.</summary>
    public class AccountBudgetService : IAccountBudgetService
    {
        private readonly CompanyFileDatabase _database;

        public AccountBudgetService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IAccountBudget> GetAccountBudgets()
        {
            return _database.Table<AccountBudget>().Select(_database.Copy).ToList();
        }

        /// <summary>Stores each amount over the account's budget of that month.</summary>
        public void Update(List<IAccountBudget> budgets)
        {
            var stored = _database.Table<AccountBudget>();
            foreach (var budget in budgets)
            {
                // A budget is matched on account, year and month together. The same account in
                // another month gets its own record.
                var record = stored.FirstOrDefault(b => b.AccountId == budget.AccountId && b.Year == budget.Year && b.Month == budget.Month);
                if (record == null)
                {
                    record = new AccountBudget { AccountId = budget.AccountId, Year = budget.Year, Month = budget.Month };
                    stored.Add(record);
                }
                record.Amount = budget.Amount;
            }
            // One save covers every budget in the list and runs only after all amounts are set.
            _database.Save();
        }
    }
}
