/*
 * Keeps the chart of accounts on top of StoreService and keeps current balances in step with
 * opening balances. Inserting sets the current balance to the opening balance. Updating shifts the
 * current balance by the change in opening balance. Saving an account recomputes the historical
 * balancing account from every other account's opening balance. GetBeginningBalance adds the lines
 * posted before a date to the opening balance, signed by whether the account type is a debit type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The accounts list: numbers are four digits, unique within their type; levels run from 1 to 4.</summary>
    public class AccountService : StoreService<IAccount, Account>, IAccountService
    {
        private const int TopLevel = 1;
        private const int DeepestLevel = 4;

        public AccountService(CompanyFileDatabase database) : base(database)
        {
        }

        public bool IsAccountExists(int accountId)
        {
            return Records.Any(r => r.Id == accountId);
        }

        public IEnumerable<IAccount> GetAccountsByAccountType(AccountType accountType)
        {
            return Records.Where(r => r.AccountType == accountType).Select(Database.Copy).ToList();
        }

        public void IncrementLevel(int accountId)
        {
            var account = GetItemById(accountId);
            // The level rises by one per call; an account already at level 4 is left unchanged.
            if (account != null && account.Level < DeepestLevel)
            {
                account.Level++;
                UpdateItem(account);
            }
        }

        public void DecrementLevel(int accountId)
        {
            var account = GetItemById(accountId);
            // Only a level above 2 is lowered, so this call never takes an account down to level
            // 1.
            if (account != null && account.Level > TopLevel + 1)
            {
                account.Level--;
                UpdateItem(account);
            }
        }

        /// <summary>The account's balance as the date begins: its opening balance and the lines posted to it before.</summary>
        public decimal GetBeginningBalance(int accountId, DateTime dateFrom)
        {
            // First throws InvalidOperationException when no account has the id.
            var account = Records.First(a => a.Id == accountId);
            var isDebitAccount = JournalRules.IsDebitAccount(account.AccountType);
            // Lines dated on dateFrom itself are left out. For a debit account with an opening
            // balance of 100 and earlier lines of debit 50 and credit 20, the result is 100 + 30 =
            // 130.
            return account.OpeningBalance + new PresentationFindTransactionService(Database).PostedLines()
                .Where(l => l.AccountId == accountId && l.Date < dateFrom)
                .Sum(l => isDebitAccount ? l.Debit - l.Credit : l.Credit - l.Debit);
        }

        protected override IEnumerable<IValidationResult> Validate(IAccount item)
        {
            int number;
            if (item.AccountType == AccountType.Undefined || item.AccountType == AccountType.AllAccounts)
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccount.AccountType), "An account type is required.");
            }
            // A null number, a length other than four, or a value that does not parse as an int
            // gives this error. Only a number that passes this check is compared with the other
            // records' Identifier.
            if (item.AccountNumber == null || item.AccountNumber.Length != 4 || !int.TryParse(item.AccountNumber, out number))
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccount.AccountNumber), "The account number must be four digits.");
            }
            else if (Records.Any(r => r.Id != item.Id && r.Identifier == item.Identifier))
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccount.AccountNumber), "This account number is already used.");
            }
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccount.Name), "An account name is required.");
            }
            // Header accounts may carry no opening balance. OnSaving also leaves them out of the
            // historical sum.
            if (item.IsHeader && item.OpeningBalance != 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(IAccount.OpeningBalance), "A header account cannot have an opening balance.");
            }
        }

        /// <summary>A new account's balance is its opening balance.</summary>
        public override IAccount InsertItem(IAccount item, out IEnumerable<IValidationResult> results)
        {
            item.CurrentBalance = item.OpeningBalance;
            return base.InsertItem(item, out results);
        }

        /// <summary>The historical balancing account takes what the other accounts' opening balances are out of balance by.</summary>
        protected override void OnSaving(Account record)
        {
            // The historical account is the one that the HistoricalAccount default setting names.
            // With no such setting, or when that account is the one being saved, nothing is
            // adjusted.
            var historicalId = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == API.Core.DefaultAccountSettingType.HistoricalAccount)?.AccountId;
            var historical = Records.FirstOrDefault(r => r.Id == historicalId && r.Id != record.Id);
            if (historical != null)
            {
                // Opening balances of debit-type accounts count as positive and all others as
                // negative. With an asset opening at 1000 and a liability at 400, the difference
                // is 600.
                var difference = Records.Where(r => r != historical && !r.IsHeader).Sum(r => JournalRules.IsDebitAccount(r.AccountType) ? r.OpeningBalance : -r.OpeningBalance);
                // The current balance moves by the same amount as the opening balance. An opening
                // of 500 with a current balance of 520 becomes an opening of 600 and a current
                // balance of 620.
                historical.CurrentBalance += difference - historical.OpeningBalance;
                historical.OpeningBalance = difference;
            }
        }

        /// <summary>The balance is kept by postings; a changed opening balance moves it by the difference.</summary>
        public override IAccount UpdateItem(IAccount item, out IEnumerable<IValidationResult> results)
        {
            var stored = Records.FirstOrDefault(r => r.Id == item.Id);
            if (stored != null)
            {
                // Example: a stored current balance of 500 with an opening of 200, and a new
                // opening of 250, gives a current balance of 550. Any current balance the caller
                // sent is replaced. With no stored account, the item's own value passes through
                // unchanged.
                item.CurrentBalance = stored.CurrentBalance - stored.OpeningBalance + item.OpeningBalance;
            }
            return base.UpdateItem(item, out results);
        }
    }
}
