/*
 * Contract for the transaction journal screen. One query takes nullable account, date, journal
 * type and amount filters, along with id range strings, memo or payee text and a period 13 option.
 * A second call returns attachment counts for a list of uids under a relationship key.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ITransactionJournalContext : IUIContext
    {
        TransactionJournalResult GetTransactionsByAccount(int? accountId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IDictionary<string, int> GetAttachmentCount(string relationshipKey, List<string> uids);
    }
}
