/*
 * Keeps a stored cleared row for each posted journal line of an account and uses it for bank
 * reconciliation. Of pairs each line with its row, making and saving any missing rows, and copies
 * the row's cleared and reconciled state onto the line. Unreconciled turns those pairs into
 * reconcile rows, and MarkJournalLines writes the reconciled flag back onto general journal lines.
 * A row is found by event kind, business event, account and a line number counted within that
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// The posted journal lines of one account, each with its stored cleared row (made, not yet
    /// cleared, the first time the line is listed), oldest first.
    /// </summary>
    public static class BankLines
    {
        public static List<KeyValuePair<JournalTransaction, ClearedJournalLine>> Of(CompanyFileDatabase database, int accountId)
        {
            var rows = database.Table<ClearedJournalLine>();
            var result = new List<KeyValuePair<JournalTransaction, ClearedJournalLine>>();
            var added = false;
            // Lines with neither a debit nor a credit get no row and are not numbered.
            var posted = new PresentationFindTransactionService(database).PostedLines().Where(l => l.AccountId == accountId && (l.Debit != 0 || l.Credit != 0));
            foreach (var group in posted.GroupBy(l => new { Kind = l.EventRecordType, l.BusinessEventId }))
            {
                // Numbering restarts at 1 for each event, so a line keeps its row only while the
                // event's posted lines come in the same order on every call.
                var number = 0;
                foreach (var line in group)
                {
                    number++;
                    var row = rows.FirstOrDefault(r => r.EventKind == group.Key.Kind && r.BusinessEventId == group.Key.BusinessEventId && r.AccountId == accountId && r.LineNumber == number);
                    if (row == null)
                    {
                        // A new row has only its key fields and id set, and that id becomes the
                        // line's JournalLineId.
                        row = new ClearedJournalLine { Id = database.NextId<ClearedJournalLine>(), EventKind = group.Key.Kind, BusinessEventId = group.Key.BusinessEventId, AccountId = accountId, LineNumber = number };
                        rows.Add(row);
                        added = true;
                    }
                    line.JournalLineId = row.Id;
                    line.Cleared = row.Cleared;
                    line.IsReconciled = row.ReconciledDate.HasValue;
                    line.ReconciledDate = row.ReconciledDate;
                    result.Add(new KeyValuePair<JournalTransaction, ClearedJournalLine>(line, row));
                }
            }
            // The file is written once, and only when at least one row was made.
            if (added)
            {
                database.Save();
            }
            return result.OrderBy(p => p.Key.Date).ThenBy(p => p.Key.IdNumber).ToList();
        }

        /// <summary>The account's lines not yet reconciled, dated up to the statement date (all when it has none), as reconcile rows.</summary>
        public static List<IReconcileTransactionJournalLineSummary> Unreconciled(CompanyFileDatabase database, int accountId, DateTime? statementDate)
        {
            // Listing can make and save new rows through Of. Only the date parts are compared, so
            // a line late on the statement day is still included.
            return Of(database, accountId)
                .Where(p => !p.Value.ReconciledDate.HasValue && (statementDate == null || p.Key.Date.Date <= statementDate.Value.Date))
                .Select(p => (IReconcileTransactionJournalLineSummary)new ReconcileTransactionJournalLineSummary
                {
                    JournalParent = new ReconcileJournalParentSummary { JournalTransactionId = p.Value.Id, BusinessEventId = p.Key.BusinessEventId, DateOccurred = p.Key.Date, EventIdentifier = p.Key.IdNumber ?? string.Empty, Memo = p.Key.Memo },
                    JournalLineId = p.Value.Id,
                    JournalLineChangeCtr = p.Value.Id,
                    Cleared = p.Value.Cleared,
                    IsEditable = CashEventRules.IsFinanciallyEditable(database, p.Key.Date),
                    Debit = p.Key.Debit,
                    Credit = p.Key.Credit
                }).ToList();
        }

        /// <summary>Marks the general journal lines behind the rows reconciled or not, as a journal keeps it of its own lines.</summary>
        public static void MarkJournalLines(CompanyFileDatabase database, IEnumerable<ClearedJournalLine> rows, bool reconciled)
        {
            // Rows of other event kinds are skipped. Nothing is saved here, so the caller must
            // save for the flags to be kept.
            foreach (var row in rows.Where(r => r.EventKind == typeof(GeneralJournal).Name))
            {
                var journal = database.Table<GeneralJournal>().FirstOrDefault(j => j.Id == row.BusinessEventId);
                // LineNumber counts from 1 among the journal's non-zero lines on the account, so
                // subtracting one reaches the same line; a number past the end gives null.
                var line = journal?.Lines.OfType<GeneralJournalLine>().Where(l => l.AccountId == row.AccountId && l.Amount != 0).ElementAtOrDefault(row.LineNumber - 1);
                if (line != null)
                {
                    line.IsReconciled = reconciled;
                }
            }
        }

        /// <summary>What the line adds to the account's balance: debits raise asset and expense accounts, credits the others.</summary>
        public static decimal Effect(CompanyFileDatabase database, int accountId, JournalTransaction line)
        {
            var account = database.Table<Account>().First(a => a.Id == accountId);
            // For a debit account, a line with a credit of 50 and no debit gives -50; for any
            // other account it gives +50.
            return JournalRules.IsDebitAccount(account.AccountType) ? line.Debit - line.Credit : line.Credit - line.Debit;
        }
    }
}
