/*
 * Turns the bytes of a QIF bank statement into statement lines, with one import result per entry,
 * whether it was imported or rejected. It can also tick journal lines as cleared against statement
 * lines. ImportStatement splits the UTF-8 text into lines and gathers the coded fields of one
 * entry in a dictionary. At each "^", and once more at the end, it hands that entry to Add, which
 * parses it and clears nothing itself. ClearForReconciliation works separately on lists the caller
 * supplies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Reads a bank statement file in the QIF form (D date, T amount, N cheque, P payee, M memo,
    /// each entry ended by ^): a positive amount is a deposit, a negative one a withdrawal; an
    /// entry without a readable date or amount is rejected. Clearing ticks, for each statement
    /// line, one uncleared journal line of the same amount on the same side.
    /// </summary>
    public class StatementImportService : IStatementImportService
    {
        public StatementImportService(CompanyFileDatabase database)
        {
        }

        public IStatementImportFinalResult ImportStatement(byte[] file)
        {
            var lines = new List<IBankStatementLine>();
            var results = new List<IStatementImportResult>();
            var entry = new Dictionary<char, string>();
            // Trailing "\r" is trimmed, so files with Windows line endings split the same way as
            // files with "\n" only.
            foreach (var raw in Encoding.UTF8.GetString(file).Split('\n').Select(l => l.TrimEnd('\r')))
            {
                if (raw.StartsWith("^"))
                {
                    // Each separator ends an entry, so the dictionary is emptied right after Add
                    // uses it.
                    Add(entry, lines, results);
                    entry.Clear();
                }
                else if (raw.Length > 0 && !raw.StartsWith("!"))
                {
                    // The first character is the field code and the rest is its value. A repeated
                    // code in one entry overwrites the earlier value. Lines starting with "!" are
                    // skipped, and so are empty lines.
                    entry[raw[0]] = raw.Substring(1).Trim();
                }
            }
            // This picks up a last entry that has no closing "^". If the file does end with "^",
            // the entry is empty and Add returns at once.
            Add(entry, lines, results);
            return new StatementImportFinalResult { BankStatementLines = lines, StatementImportResults = results };
        }

        public void ClearForReconciliation(List<IJournalTransactionLine> journalTransactionLines, List<IBankStatementLine> statementLines)
        {
            // Only journal lines not yet cleared are candidates. The list is built once, and a
            // matched line is removed from it, so no journal line is ticked for two statement
            // lines.
            var open = journalTransactionLines.Select(l => l.Transaction).Where(t => !((IJournalLine)t).Cleared).ToList();
            foreach (var statementLine in statementLines)
            {
                // A deposit is compared with a journal debit and a withdrawal with a journal
                // credit. The first open line in list order wins. A statement line with no match
                // leaves everything unchanged.
                var match = open.FirstOrDefault(t => statementLine.Deposit.HasValue ? t.Debit == statementLine.Deposit : t.Credit == statementLine.Withdrawal);
                if (match != null)
                {
                    ((IJournalLine)match).Cleared = true;
                    open.Remove(match);
                }
            }
        }

        private static void Add(Dictionary<char, string> entry, List<IBankStatementLine> lines, List<IStatementImportResult> results)
        {
            if (entry.Count == 0)
            {
                return;
            }
            string date, amountText, cheque, payee, memo;
            entry.TryGetValue('D', out date);
            entry.TryGetValue('T', out amountText);
            entry.TryGetValue('N', out cheque);
            entry.TryGetValue('P', out payee);
            entry.TryGetValue('M', out memo);
            DateTime day;
            decimal amount;
            // The non-short-circuit "&" runs both parses, so day and amount are always assigned. A
            // missing D line passes null, which TryParse rejects. Dates are read in the en-AU
            // format, day before month.
            var ok = DateTime.TryParse(date, CultureInfo.GetCultureInfo("en-AU"), DateTimeStyles.None, out day)
                     & decimal.TryParse((amountText ?? string.Empty).Replace(",", string.Empty), NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
            // Missing fields are recorded as empty strings, so a rejected entry still reports what
            // text it had.
            results.Add(new StatementImportResult { Type = ok ? ImportResultType.Imported : ImportResultType.Rejected, OriginalDate = date ?? string.Empty, OriginalCheque = cheque ?? string.Empty, OriginalPayee = payee ?? string.Empty, OriginalAmount = amountText ?? string.Empty });
            if (ok)
            {
                // A zero or positive amount becomes a deposit; a negative one becomes a withdrawal
                // of its size, so -45.00 gives Withdrawal 45.00. The memo is used only when there
                // is no P line at all, since an empty P value is "" and not null.
                lines.Add(new BankStatementLine { Date = day, Deposit = amount >= 0 ? amount : (decimal?)null, Withdrawal = amount < 0 ? -amount : (decimal?)null, Description = payee ?? memo, Reference = cheque });
            }
        }
    }
}
