/*
 * Holds the account being reconciled, an optional statement date and total, a delta refresh flag
 * and the reconcile line summaries.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ReconcileAccountsContainer : IReconcileAccountsContainer
    {
        public IAccount Account { get; set; }
        /// <summary>
        /// Both nullable, so an unset date or total stays null rather than taking a default.
        /// </summary>
        public DateTime? BankStatementDate { get; set; }
        public decimal? ReconcileTotal { get; set; }
        public bool IsDeltaListRefresh { get; set; }
        public IList<IReconcileTransactionJournalLineSummary> ReconcileAccountSummaryList { get; set; }
    }
}
