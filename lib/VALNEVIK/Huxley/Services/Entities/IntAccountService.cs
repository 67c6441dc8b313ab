/*
 * Creates or deletes the other-income account named Currency Gain/Loss through AccountService, so
 * that service's rules apply.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class IntAccountService : IIntAccountService
    {
        private readonly CompanyFileDatabase _database;

        public IntAccountService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>Adds the other-income account that exchange gains and losses post to, under the highest free number.</summary>
        public IAccount InsertCurrencyGainLossAccount()
        {
            var used = _database.Table<Account>().Where(a => a.AccountType == AccountType.OtherIncome).Select(a => a.AccountNumber).ToList();
            // Tries four-digit numbers from 9999 down, among other-income accounts only, e.g. with
            // 9999 taken the account gets 9998; First throws if every number is used.
            var number = Enumerable.Range(1, 9999).Reverse().Select(n => n.ToString("0000")).First(n => !used.Contains(n));
            return new AccountService(_database).InsertItem(new Account { AccountType = AccountType.OtherIncome, AccountNumber = number, Name = "Currency Gain/Loss" });
        }

        public void DeleteCurrencyGainLossAccount(int accountId)
        {
            new AccountService(_database).DeleteItem(accountId);
        }
    }
}
