/*
 * Builds the budget screen's containers, each pairing a list of accounts with stored budgets. The
 * accounts come back in list order with a parent header id set on each. The whole-file container
 * takes every account and every budget. The profit and loss and balance sheet containers pick
 * their account types and keep only the budgets inside an inclusive month range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The budgets screen's context: the balance sheet or profit and loss accounts, each knowing
    /// the header account above it, with the budgets stored for a range of months.
    /// </summary>
    public class AccountBudgetContext : UIContext
    {
        public AccountBudgetContext(IUIContext context) : base(context)
        {
        }

        public IAccountBudgetContainer GetContainerObject()
        {
            return new AccountBudgetContainer { Accounts = Accounts(t => true), AccountBudgets = CreateService<IAccountBudgetService>(false).GetAccountBudgets().ToList() };
        }

        public IAccountBudgetContainer GetProfitAndLossContainer(int fromYear, int fromMonth, int toYear, int toMonth)
        {
            // Relies on enum order: every account type whose value is at or after Revenue counts
            // as profit and loss.
            return Container(t => t >= AccountType.Revenue, fromYear, fromMonth, toYear, toMonth);
        }

        public IAccountBudgetContainer GetBalanceSheetContainer(int fromYear, int fromMonth, int toYear, int toMonth)
        {
            return Container(t => t == AccountType.Asset || t == AccountType.Liability || t == AccountType.Equity, fromYear, fromMonth, toYear, toMonth);
        }

        private IAccountBudgetContainer Container(Func<AccountType, bool> types, int fromYear, int fromMonth, int toYear, int toMonth)
        {
            // Both bounds sit on day 1, as do the budget dates below, so the to month itself is
            // kept. Months outside 1–12 make the DateTime constructor throw.
            var from = new DateTime(fromYear, fromMonth, 1);
            var to = new DateTime(toYear, toMonth, 1);
            return new AccountBudgetContainer
            {
                Accounts = Accounts(types),
                AccountBudgets = CreateService<IAccountBudgetService>(false).GetAccountBudgets()
                    .Where(b => new DateTime(b.Year, b.Month, 1) >= from && new DateTime(b.Year, b.Month, 1) <= to).ToList()
            };
        }

        /// <summary>The accounts of those types in list order, each with the nearest header above it at a higher level as its parent.</summary>
        private List<Data.Account> Accounts(Func<AccountType, bool> types)
        {
            // Sorting by type, then identifier, sets the order that the parent search below walks
            // back through.
            var accounts = Database.Table<Data.Account>().Where(a => types(a.AccountType)).Select(Database.Copy)
                .OrderBy(a => a.AccountType).ThenBy(a => a.Identifier).ToList();
            for (var i = 0; i < accounts.Count; i++)
            {
                var account = accounts[i];
                // Takes the closest earlier header of the same type with a lower Level. For
                // example, after a level 1 header and a level 2 header, a level 2 account gets the
                // level 1 header; with no match the parent is 0.
                var parent = accounts.Take(i).LastOrDefault(a => a.IsHeader && a.AccountType == account.AccountType && a.Level < account.Level);
                account.ParentId = parent?.Id ?? 0;
            }
            return accounts;
        }
    }
}
