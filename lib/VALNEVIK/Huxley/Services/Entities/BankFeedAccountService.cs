using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The bank feed registrations kept in the company file.</summary>
    public class BankFeedAccountService : IBankFeedAccountService
    {
        private readonly CompanyFileDatabase _database;

        public BankFeedAccountService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IBankFeedAccount> GetBankFeedAccounts()
        {
            return _database.Table<BankFeedAccount>().Select(_database.Copy).ToList();
        }

        /// <summary>Bank feeds are set up once an account of the file is registered for a feed.</summary>
        public bool IsBankFeedsSetup()
        {
            return _database.Table<BankFeedAccount>().Any();
        }
    }
}
