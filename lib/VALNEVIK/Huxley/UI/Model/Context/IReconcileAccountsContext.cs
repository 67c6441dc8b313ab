/*
 * Contract for the reconcile accounts screen. It loads account data by filter, reconciles journal
 * lines as at a statement date, reconciles an empty account and undoes a reconciliation back to a
 * nullable date.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.PresentationEntities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IReconcileAccountsContext : IUIContext
    {
        IReconcileAccountsContainer GetContainerObject();
        void ResetContainer();
        IReconcileAccountsContainer GetAccountDataContainerObject(IReconcileAccountsFilter filter);
        /// <summary>
        /// Returns a bool and hands back validation warnings through an out parameter; proceed is
        /// false unless the caller passes it.
        /// </summary>
        bool Reconcile(IEnumerable<IReconcileTransactionJournalLineSummary> journalLines, DateTime statementDate, out IEnumerable<IValidationResult> warnings, bool proceed = false);
        void ReconcileEmptyAccount(int accountId, DateTime statementDate);
        void UndoReconciliation(int accountId, DateTime? lastReconciledDate);
    }
}
