/*
 * Declares the find-transactions searches by ledger account and by card; both return debit and
 * credit rows. Every filter except period13Option is nullable or a string.
 * FindTransactionsByAccount has the same signature as its namesake on IPresentationService.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationFindTransactionService : IServiceBase
    {
        IEnumerable<IFindTransactionDebitCredit> FindTransactionsByAccount(int? accountId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
        IEnumerable<IFindTransactionDebitCredit> FindTransactionsByCard(int? cardId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option);
    }
}
