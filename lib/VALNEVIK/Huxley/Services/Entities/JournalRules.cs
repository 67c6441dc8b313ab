using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The rules of journal lines and their posting: every line goes to a stored detail account,
    /// and the debits equal the credits. A debit raises the balance of an asset or expense account
    /// and lowers the others; a credit does the reverse.
    /// </summary>
    public static class JournalRules
    {
        public static IEnumerable<IValidationResult> Check(CompanyFileDatabase database, IList<IGeneralAccountingEventLine> lines)
        {
            var accounts = database.Table<Account>();
            if (lines == null || lines.Count(l => l.Amount != 0) < 2)
            {
                yield return new ValidationResult(Severity.Error, "Lines", "A journal needs at least two lines with amounts.");
                yield break;
            }
            foreach (var line in lines)
            {
                var account = accounts.FirstOrDefault(a => a.Id == line.AccountId);
                if (account == null || account.IsHeader)
                {
                    yield return new ValidationResult(Severity.Error, "Lines", "Each line needs a detail account.");
                }
                if (line.Amount < 0)
                {
                    yield return new ValidationResult(Severity.Error, "Lines", "Line amounts cannot be negative.");
                }
            }
            var debits = lines.Where(l => !l.IsCredit).Sum(l => l.Amount);
            var credits = lines.Where(l => l.IsCredit).Sum(l => l.Amount);
            if (debits != credits)
            {
                yield return new ValidationResult(Severity.Error, "Lines", string.Format("The journal is out of balance: debits total {0:N2} and credits total {1:N2}.", debits, credits));
            }
        }

        /// <summary>Plain stored lines made from any lines; reversed, each on the other side, its tax still collected or paid as before.</summary>
        public static IList<IGeneralAccountingEventLine> Copy(IEnumerable<IGeneralAccountingEventLine> lines, bool reverse = false)
        {
            return lines.Select(l => (IGeneralAccountingEventLine)new GeneralJournalLine { AccountId = l.AccountId, Amount = l.Amount, IsCredit = l.IsCredit != reverse, Memo = l.Memo, TaxCodeId = l.TaxCodeId, TaxAmount = l.TaxAmount, IsCollected = reverse ? l.IsCollected ?? l.IsCredit : l.IsCollected }).ToList();
        }

        /// <summary>
        /// The lines as posted: the tax of a line with a tax code (its own, or else at the code's rate)
        /// goes on the same side to the code's account for tax collected (a credit, or a reversed
        /// one) or paid (a debit, or a reversed one), taken out of the line's amount when amounts include tax.
        /// </summary>
        public static IList<IGeneralAccountingEventLine> WithTax(CompanyFileDatabase database, IEnumerable<IGeneralAccountingEventLine> lines, bool isTaxInclusive)
        {
            var postings = new List<IGeneralAccountingEventLine>();
            foreach (var line in lines)
            {
                var taxCode = database.Table<TaxCode>().FirstOrDefault(t => t.Id == line.TaxCodeId);
                var taxAccountId = (line.IsCollected ?? line.IsCredit) ? taxCode?.CollectedAccountId : taxCode?.PaidAccountId;
                var tax = taxAccountId.HasValue ? line.TaxAmount ?? CashEventRules.Tax(database, line.TaxCodeId, line.Amount, isTaxInclusive) : 0;
                postings.Add(new GeneralJournalLine { AccountId = line.AccountId, Amount = isTaxInclusive ? line.Amount - tax : line.Amount, IsCredit = line.IsCredit, Memo = line.Memo, TaxCodeId = line.TaxCodeId });
                if (tax != 0)
                {
                    postings.Add(new GeneralJournalLine { AccountId = taxAccountId.Value, Amount = tax, IsCredit = line.IsCredit, Memo = line.Memo });
                }
            }
            return postings;
        }

        /// <summary>
        /// Adds the lines to the balances of their accounts and to the accounts' registers of the
        /// month, or takes them off when sign is -1.
        /// </summary>
        public static void Post(CompanyFileDatabase database, IEnumerable<IGeneralAccountingEventLine> lines, int sign, DateTime date)
        {
            var accounts = database.Table<Account>();
            var registers = database.Table<AccountRegister>();
            foreach (var line in lines)
            {
                var account = accounts.First(a => a.Id == line.AccountId);
                var raises = IsDebitAccount(account.AccountType) != line.IsCredit;
                var amount = sign * (raises ? line.Amount : -line.Amount);
                account.CurrentBalance += amount;
                var register = registers.FirstOrDefault(r => r.AccountId == account.Id && r.Year == date.Year && r.Month == date.Month);
                if (register == null)
                {
                    register = new AccountRegister { Id = database.NextId<AccountRegister>(), AccountId = account.Id, Year = date.Year, Month = date.Month };
                    registers.Add(register);
                }
                register.Activity += amount;
            }
        }

        internal static bool IsDebitAccount(AccountType type)
        {
            return type == AccountType.Asset || type == AccountType.CostOfSales || type == AccountType.Expense || type == AccountType.OtherExpense;
        }
    }
}
