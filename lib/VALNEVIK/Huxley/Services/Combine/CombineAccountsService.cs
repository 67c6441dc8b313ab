/*
 * Combines two accounts of the same type into the primary. CombineAccounts runs the same Check
 * that Validate filters for the screen and throws every error at once. It then sums the balances
 * and merges the secondary's monthly registers, budgets and job rows into the primary's matching
 * rows. Last, it re-points every remaining reference by property name, deletes the secondary and
 * saves once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Combine;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Combine
{
    /// <summary>
    /// Merges a secondary account into a primary one of the same type: the secondary's balances, monthly
    /// registers, budgets and job opening balances (added into the primary's of the same month or job), and every stored record's
    /// reference to it (the lines of every transaction,
    /// transfers, tax codes, linked accounts, items, cards, payroll categories, bank feed, ...) go to
    /// the primary, and the secondary is deleted.
    /// </summary>
    public class CombineAccountsService : ICombineAccountsService
    {
        /// <summary>
        /// Validation code carried by the error for picking the same account twice.
        /// </summary>
        public const int SameAccountCode = 4824;

        private readonly CompanyFileDatabase _database;

        public CombineAccountsService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IAccountPair GetNewAccountPair()
        {
            return new AccountPair();
        }

        public IAccountPair CombineAccounts(IAccountPair accountPair)
        {
            var errors = Check(accountPair).ToList();
            if (errors.Any())
            {
                throw new HuxleyValidationException(errors);
            }
            var accounts = _database.Table<Account>();
            // First cannot fail here because Check has proved both accounts exist.
            var primary = accounts.First(a => a.Id == accountPair.PrimaryAccount.Id);
            var secondary = accounts.First(a => a.Id == accountPair.SecondaryAccount.Id);
            primary.OpeningBalance += secondary.OpeningBalance;
            primary.CurrentBalance += secondary.CurrentBalance;
            var registers = _database.Table<AccountRegister>();
            // The rows are copied to a list because rows are removed inside the loop. A month the
            // primary lacks is re-pointed. A month both have is summed into the primary's row, and
            // the secondary's row is removed: activity of 100 and 40 becomes 140.
            foreach (var register in registers.Where(r => r.AccountId == secondary.Id).ToList())
            {
                var kept = registers.FirstOrDefault(r => r.AccountId == primary.Id && r.Year == register.Year && r.Month == register.Month);
                if (kept == null)
                {
                    register.AccountId = primary.Id;
                    continue;
                }
                kept.Activity += register.Activity;
                kept.Adjustment += register.Adjustment;
                registers.Remove(register);
            }
            // Budgets match on year and month, and job budgets and job balances match on job. The
            // keys are compared with Equals, so the boxed tuples and ints compare by value.
            AddInto<AccountBudget>(primary.Id, secondary.Id, b => b.AccountId, b => (b.Year, b.Month), (kept, b) => kept.Amount += b.Amount);
            AddInto<JobBudget>(primary.Id, secondary.Id, b => b.AccountId, b => b.JobId, (kept, b) => kept.Budget += b.Budget);
            AddInto<JobBalance>(primary.Id, secondary.Id, b => b.AccountId, b => b.JobId, (kept, b) => kept.OpeningBalance += b.OpeningBalance);
            // This runs after the merges, so it only re-points rows left on the secondary. It
            // covers property names ending in AccountId or AcctId, with an optional From or To
            // before Id.
            StoredReferences.Move(_database, new Regex("Acc(oun)?t(From|To)?Id$"), secondary.Id, primary.Id);
            accounts.Remove(secondary);
            _database.Save();
            // Returns a copy of the saved primary, with no secondary set.
            return new AccountPair { PrimaryAccount = _database.Copy(primary) };
        }

        /// <summary>The secondary's rows added into the primary's of the same month or job and removed; one the primary has none of is left for the references' move.</summary>
        private void AddInto<T>(int primaryId, int secondaryId, Func<T, int> account, Func<T, object> key, Action<T, T> add) where T : class
        {
            var rows = _database.Table<T>();
            // A list copy is used because matched rows are removed while looping; unmatched rows
            // keep the secondary's id.
            foreach (var row in rows.Where(r => account(r) == secondaryId).ToList())
            {
                var kept = rows.FirstOrDefault(r => account(r) == primaryId && Equals(key(r), key(row)));
                if (kept != null)
                {
                    add(kept, row);
                    rows.Remove(row);
                }
            }
        }

        public IEnumerable<IValidationResult> Validate(object businessObject, IEnumerable<string> propertyNames)
        {
            var pair = businessObject as IAccountPair;
            var names = (propertyNames ?? Enumerable.Empty<string>()).ToList();
            // A non-pair object gives no results. With null or no property names every error is
            // returned, otherwise only those for the named properties.
            return pair == null ? Enumerable.Empty<IValidationResult>() : Check(pair).Where(r => names.Count == 0 || names.Contains(r.PropertyName)).ToList();
        }

        private IEnumerable<IValidationResult> Check(IAccountPair pair)
        {
            var accounts = _database.Table<Account>();
            // A null account in the pair matches nothing, so it counts as not chosen.
            var primary = accounts.FirstOrDefault(a => a.Id == pair.PrimaryAccount?.Id);
            var secondary = accounts.FirstOrDefault(a => a.Id == pair.SecondaryAccount?.Id);
            if (primary == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccountPair.PrimaryAccount), "Choose the account to keep.");
            }
            if (secondary == null)
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccountPair.SecondaryAccount), "Choose the account to combine into it.");
            }
            // The remaining rules need both accounts, so checking stops here.
            if (primary == null || secondary == null)
            {
                yield break;
            }
            if (primary.Id == secondary.Id)
            {
                // This error is filed under PrimaryAccount, so a filter on SecondaryAccount alone
                // will not show it.
                yield return new ValidationResult(Severity.Error, nameof(IAccountPair.PrimaryAccount), "An account cannot be combined with itself.", SameAccountCode);
            }
            // This check and the next still run when the same account was picked twice.
            if (primary.IsHeader || secondary.IsHeader)
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccountPair.SecondaryAccount), "Header accounts cannot be combined.");
            }
            if (primary.AccountType != secondary.AccountType)
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccountPair.SecondaryAccount), "Only accounts of the same type can be combined.");
            }
        }
    }
}
