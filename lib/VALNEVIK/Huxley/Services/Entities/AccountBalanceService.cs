/*
 * Builds an account balance for an account id from the Account table at the time of the call. For
 * an id that matches no account, the result keeps the id and has a null current balance.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class AccountBalanceService : IAccountBalanceService
    {
        private readonly CompanyFileDatabase _database;

        public AccountBalanceService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IAccountBalance GetItemByAccountId(int accountId)
        {
            return new AccountBalance { AccountId = accountId, CurrentBalance = _database.Table<Account>().FirstOrDefault(a => a.Id == accountId)?.CurrentBalance };
        }
    }
}
