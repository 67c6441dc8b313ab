/*
 * Reads the posted lines of bank and card accounts through BankLines.Of, which pairs each
 * transaction with its stored ClearedJournalLine row. It also writes cleared flags back to those
 * rows; both update methods set the flags and then save the database once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The posted journal lines of bank and card accounts and their stored cleared state.</summary>
    public class JournalService : IIntJournalService
    {
        private readonly CompanyFileDatabase _database;

        public JournalService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IJournalTransactionLine GetNewJournalTransactionLine(JournalTransactionLineSummary summary)
        {
            // The summary's line id must name a stored row, since First throws otherwise. The
            // row's account then selects the BankLines.Of pair whose row has the same id, and that
            // pair's transaction is returned.
            var row = _database.Table<ClearedJournalLine>().First(r => r.Id == summary.JournalLineId);
            return new JournalTransactionLine { Transaction = BankLines.Of(_database, row.AccountId).First(p => p.Value.Id == row.Id).Key };
        }

        /// <summary>The account's lines not yet reconciled, dated up to the date.</summary>
        public IEnumerable<IJournalTransaction> FindUnreconciledTransactions(int accountId, DateTime date)
        {
            // A line counts as unreconciled while its row has no reconciled date, and the date
            // limit is inclusive.
            return BankLines.Of(_database, accountId).Where(p => !p.Value.ReconciledDate.HasValue && p.Key.Date <= date).Select(p => (IJournalTransaction)p.Key).ToList();
        }

        public void UpdateJournalLinesClearStatus(IEnumerable<IJournalTransaction> journalTransactions)
        {
            var rows = _database.Table<ClearedJournalLine>();
            // Only lines that are IJournalLine are read, and a line whose id has no stored row is
            // skipped.
            foreach (var line in journalTransactions.SelectMany(t => t.JournalLines).OfType<IJournalLine>())
            {
                var row = rows.FirstOrDefault(r => r.Id == line.JournalLineId);
                if (row != null)
                {
                    row.Cleared = line.Cleared;
                }
            }
            _database.Save();
        }

        public void UpdateJournalLinesClearStatus(int[] journalLineIds, bool cleared)
        {
            // Ids with no stored row are ignored, and the database is saved even when none
            // matched.
            foreach (var row in _database.Table<ClearedJournalLine>().Where(r => journalLineIds.Contains(r.Id)))
            {
                row.Cleared = cleared;
            }
            _database.Save();
        }
    }
}
