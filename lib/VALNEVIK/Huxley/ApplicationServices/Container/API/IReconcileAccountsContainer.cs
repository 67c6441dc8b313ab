using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The account being reconciled, its reconciled balance and its unreconciled lines up to the statement date.</summary>
    public interface IReconcileAccountsContainer
    {
        IAccount Account { get; }
        DateTime? BankStatementDate { get; }
        decimal? ReconcileTotal { get; }
        bool IsDeltaListRefresh { get; }
        IList<IReconcileTransactionJournalLineSummary> ReconcileAccountSummaryList { get; }
    }
}
