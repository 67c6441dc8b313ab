/*
 * Static helpers used by both the spend money and receive money services, all working on lists of
 * CashEventLine. Tax derives each line's tax from its tax code's rate. Total and Check use Tax to
 * compare the lines with the entered amount, and Check also tests the date with
 * IsFinanciallyEditable. LinePostings turns lines into account and tax postings, and Preview turns
 * those into debit and credit journal rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The rules that spend money and receive money share: numbering, the checks before saving,
    /// the lock date, and how lines split into an amount for their account and tax for the tax
    /// code's account.
    /// </summary>
    public static class CashEventRules
    {
        /// <summary>
        /// Only ids made of the prefix followed by digits alone count. With prefix "CR", the ids
        /// "CR000007", "CR12" and "CRX1" give 7 and 12, so the result is "CR000013"; with no such
        /// ids it is "CR000001". D6 pads to at least six digits and never cuts.
        /// </summary>
        public static string NextNumber(string prefix, IEnumerable<string> eventIds)
        {
            var numbers = eventIds.Select(e => e ?? string.Empty)
                .Where(e => e.StartsWith(prefix) && e.Length > prefix.Length && e.Skip(prefix.Length).All(char.IsDigit))
                .Select(e => int.Parse(e.Substring(prefix.Length)));
            return prefix + (numbers.DefaultIfEmpty(0).Max() + 1).ToString("D6");
        }

        public static bool IsFinanciallyEditable(CompanyFileDatabase database, DateTime date)
        {
            var settings = database.Single<CompanySettings>();
            // A date is locked only when locking is on, a lock date is set and the date falls on
            // an earlier day; times are ignored. With a lock date of 1 July, 30 June is locked and
            // 1 July is editable.
            return !(settings.LockPeriods && settings.LockDate.HasValue && date.Date < settings.LockDate.Value.Date);
        }

        /// <summary>The tax in a line amount: taken out of it when amounts include tax, added on otherwise.</summary>
        public static decimal Tax(CompanyFileDatabase database, int? taxCodeId, decimal amount, bool isTaxInclusive)
        {
            var rate = database.Table<TaxCode>().FirstOrDefault(t => t.Id == taxCodeId)?.Rate ?? 0;
            // The rate is a percentage, and an unknown tax code gives 0. At 10%, an inclusive
            // 110.00 holds 110 × 10 / 110 = 10.00 of tax, and an exclusive 100.00 adds 10.00.
            // Decimal Math.Round takes halves to even, so 0.125 becomes 0.12.
            return Math.Round(isTaxInclusive ? amount * rate / (100 + rate) : amount * rate / 100, 2);
        }

        /// <summary>The total a set of lines comes to, tax included.</summary>
        public static decimal Total(CompanyFileDatabase database, IEnumerable<CashEventLine> lines, bool isTaxInclusive)
        {
            // Inclusive amounts already hold their tax; exclusive ones get it added line by line,
            // so 100.00 at 10% plus 50.00 with no tax code totals 160.00.
            return lines.Sum(l => isTaxInclusive ? l.Amount : l.Amount + Tax(database, l.TaxCodeId, l.Amount, false));
        }

        public static IEnumerable<IValidationResult> Check(CompanyFileDatabase database, int id, string eventId, DateTime date, int? accountId, IEnumerable<CashEventLine> lines, bool isTaxInclusive, decimal amount, IEnumerable<KeyValuePair<int, string>> numbers)
        {
            var accounts = database.Table<Account>();
            var lineList = lines.ToList();
            // Every failing check yields its own result; a date left at default(DateTime) also
            // fails the lock test whenever locking is on with a lock date.
            if (date == default(DateTime))
            {
                yield return new ValidationResult(Severity.Error, "DateOccurred", "A date is required.");
            }
            if (!IsFinanciallyEditable(database, date))
            {
                yield return new ValidationResult(Severity.Error, "DateOccurred", "The date falls in a locked period.");
            }
            if (!accounts.Any(a => a.Id == accountId && !a.IsHeader))
            {
                yield return new ValidationResult(Severity.Error, "Account", "An account is required.");
            }
            // numbers pairs record ids with their event numbers; the pair with this record's own
            // id is skipped, so re-saving keeps its number.
            if (!string.IsNullOrWhiteSpace(eventId) && numbers.Any(n => n.Key != id && n.Value == eventId))
            {
                yield return new ValidationResult(Severity.Error, "EventId", "This number is already used.");
            }
            if (lineList.Any(l => !accounts.Any(a => a.Id == l.AccountId && !a.IsHeader)))
            {
                yield return new ValidationResult(Severity.Error, "Lines", "Each line needs a detail account.");
            }
            var total = Total(database, lineList, isTaxInclusive);
            // The comparison is exact, so Tax's per-line rounding decides whether the lines and
            // the amount balance; an empty line list totals 0.
            if (total != amount)
            {
                yield return new ValidationResult(Severity.Error, "Lines", string.Format("The transaction is out of balance: the lines total {0:N2} and the amount is {1:N2}.", total, amount));
            }
        }

        /// <summary>Each line's amount (less tax) to its account, and its tax to the tax code's collected or paid account, as credits or debits.</summary>
        public static IEnumerable<IGeneralAccountingEventLine> LinePostings(CompanyFileDatabase database, IEnumerable<CashEventLine> lines, bool isTaxInclusive, bool isCredit)
        {
            // Lines without an account yield nothing. Tax is split off only when the tax code
            // names an account for this side: collected for credits, paid for debits. An inclusive
            // 110.00 at 10% on the credit side posts 100.00 to the line's account and 10.00 to the
            // collected account.
            foreach (var line in lines.Where(l => l.AccountId.HasValue))
            {
                var taxCode = database.Table<TaxCode>().FirstOrDefault(t => t.Id == line.TaxCodeId);
                var taxAccountId = isCredit ? taxCode?.CollectedAccountId : taxCode?.PaidAccountId;
                var tax = taxAccountId.HasValue ? Tax(database, line.TaxCodeId, line.Amount, isTaxInclusive) : 0;
                yield return new GeneralJournalLine { AccountId = line.AccountId.Value, Amount = isTaxInclusive ? line.Amount - tax : line.Amount, IsCredit = isCredit, Memo = line.Memo };
                if (tax != 0)
                {
                    yield return new GeneralJournalLine { AccountId = taxAccountId.Value, Amount = tax, IsCredit = isCredit, Memo = line.Memo };
                }
            }
        }

        /// <summary>Postings as journal lines; a negative amount (a reversal) shows on the other side.</summary>
        public static IEnumerable<IJournalTransaction> Preview(IEnumerable<IGeneralAccountingEventLine> postings, DateTime date, string memo, string src)
        {
            // A row is a debit when a debit posting has a positive amount or a credit posting a
            // negative one, so a credit of -5.00 shows as a debit of 5.00. A posting's own memo
            // wins over the shared one.
            return postings.Select(p => new JournalTransaction
            {
                AccountId = p.AccountId,
                Src = src,
                Date = date,
                Memo = p.Memo ?? memo,
                PayrollCategoryId = (p as PayrollPosting)?.PayrollCategoryId,
                Debit = p.IsCredit == p.Amount < 0 ? Math.Abs(p.Amount) : 0,
                Credit = p.IsCredit != p.Amount < 0 ? Math.Abs(p.Amount) : 0
            }).ToList();
        }
    }
}
