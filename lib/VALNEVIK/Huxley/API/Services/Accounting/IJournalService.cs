/*
 * Builds a journal line from a summary and sets the cleared flag on journal lines. The lines are
 * given either as whole transactions or as ids with one flag.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IJournalService : IServiceBase
    {
        IJournalTransactionLine GetNewJournalTransactionLine(JournalTransactionLineSummary summary);
        void UpdateJournalLinesClearStatus(IEnumerable<IJournalTransaction> journalTransactions);
        /// <summary>
        /// Sets the same cleared value on every listed line id; the transaction overload takes no
        /// flag.
        /// </summary>
        void UpdateJournalLinesClearStatus(int[] journalLineIds, bool cleared);
    }
}
