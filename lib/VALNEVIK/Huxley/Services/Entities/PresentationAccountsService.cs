/*
 * Lists the company file's accounts for the setup screens. Both methods read the Account table
 * from the shared database and sort it by account type, then identifier. The wizard list also
 * reads the default account links so it can relabel the retained and current earnings accounts. It
 * then finds each row's parent from that sorted order, so the sort must be in place before parents
 * are worked out.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The accounts as the setup assistant lists them: in list order, each under its header, the earnings accounts told apart from other equity.</summary>
    public class PresentationAccountsService : IPresentationAccountsService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationAccountsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The accounts of that type in account order; Balance gives the balance sheet's (asset, liability and equity) accounts, AllAccounts every account.</summary>
        public IEnumerable<IAccountsSummary> GetAccountsSummary(AccountType accountType)
        {
            // Balance stands for asset, liability and equity together, because && binds tighter
            // than ||; any other concrete type matches only accounts of that type.
            return _database.Table<Account>()
                .Where(a => accountType == AccountType.AllAccounts || a.AccountType == accountType || accountType == AccountType.Balance && (a.AccountType == AccountType.Asset || a.AccountType == AccountType.Liability || a.AccountType == AccountType.Equity))
                .OrderBy(a => a.AccountType).ThenBy(a => a.Identifier).ToList();
        }

        /// <summary>The accounts of that type (of every type for AllAccounts or Undefined).</summary>
        public IEnumerable<IAccountWizardSummary> GetAccountWizardSummary(AccountType accountType)
        {
            var linked = _database.Table<DefaultAccount>().ToList();
            // Null when the file links no account to this setting, and then no account is
            // relabelled for it.
            var retained = linked.FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.RetainedEarnings)?.AccountId;
            var current = linked.FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.CurrentEarnings)?.AccountId;
            var accounts = _database.Table<Account>().OrderBy(a => a.AccountType).ThenBy(a => a.Identifier).ToList();
            var rows = new List<IAccountWizardSummary>();
            for (var i = 0; i < accounts.Count; i++)
            {
                var account = accounts[i];
                // The parent is the nearest earlier header of the same type at a lower Level. For
                // example, with header 1-0000 at level 1, header 1-1000 at level 2 and detail
                // 1-1100 at level 3, the detail gets 1-1000.
                var parent = accounts.Take(i).LastOrDefault(a => a.IsHeader && a.AccountType == account.AccountType && a.Level < account.Level);
                rows.Add(new AccountWizardSummary
                {
                    Id = account.Id,
                    AcctType = account.Id == retained ? AccountType.retearn : account.Id == current ? AccountType.prefit : account.AccountType,
                    Identifier = account.Identifier,
                    Name = account.Name,
                    IsHeader = account.IsHeader,
                    ParentId = parent?.Id,
                    CurrentYearOpeningBalance = account.OpeningBalance
                });
            }
            // The filter runs on the relabelled type, so asking for Equity leaves out the two
            // earnings accounts; they come back only under retearn, prefit, AllAccounts or
            // Undefined.
            return rows.Where(r => accountType == AccountType.AllAccounts || accountType == AccountType.Undefined || r.AcctType == accountType).ToList();
        }
    }
}
