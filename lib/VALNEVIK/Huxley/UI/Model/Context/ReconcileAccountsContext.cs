using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.PresentationEntities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the reconcile accounts screen. The account's unreconciled journal lines up
    /// to the statement date are listed with their stored cleared state; reconciling stamps the
    /// ticked lines with the statement date, which becomes the account's last reconciled date;
    /// undoing takes the last reconciliation back.
    /// </summary>
    public class ReconcileAccountsContext : UIContext, IReconcileAccountsContext
    {
        private IReconcileAccountsContainer _container;

        public ReconcileAccountsContext(IUIContext session) : base(session)
        {
        }

        public IReconcileAccountsContainer GetContainerObject()
        {
            return _container ?? new ReconcileAccountsContainer { ReconcileAccountSummaryList = new List<IReconcileTransactionJournalLineSummary>() };
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>The account, its balance of reconciled lines (what the last statement showed) and its unreconciled lines dated up to the statement date.</summary>
        public IReconcileAccountsContainer GetAccountDataContainerObject(IReconcileAccountsFilter filter)
        {
            var account = Database.Table<Account>().FirstOrDefault(a => a.Id == filter.AccountId);
            var lines = account == null ? new List<KeyValuePair<JournalTransaction, ClearedJournalLine>>() : BankLines.Of(Database, account.Id);
            var unreconciled = lines.Where(p => !p.Value.ReconciledDate.HasValue).ToList();
            _container = new ReconcileAccountsContainer
            {
                Account = account == null ? null : Database.Copy(account),
                BankStatementDate = filter.StatementDate,
                ReconcileTotal = account == null ? 0 : account.CurrentBalance - unreconciled.Sum(p => BankLines.Effect(Database, account.Id, p.Key)),
                ReconcileAccountSummaryList = account == null ? new List<IReconcileTransactionJournalLineSummary>() : BankLines.Unreconciled(Database, account.Id, filter.StatementDate)
            };
            return _container;
        }

        /// <summary>
        /// Stamps the lines as reconciled at the statement date. A statement dated before the
        /// account's last reconciliation is warned of first; without proceed the warnings are
        /// returned and nothing is done.
        /// </summary>
        public bool Reconcile(IEnumerable<IReconcileTransactionJournalLineSummary> journalLines, DateTime statementDate, out IEnumerable<IValidationResult> warnings, bool proceed = false)
        {
            var ids = journalLines.Select(l => l.JournalLineId).ToList();
            var rows = Database.Table<ClearedJournalLine>().Where(r => ids.Contains(r.Id)).ToList();
            var account = Database.Table<Account>().FirstOrDefault(a => rows.Any(r => r.AccountId == a.Id));
            var results = new List<IValidationResult>();
            if (account?.LastReconcileDate != null && statementDate.Date < account.LastReconcileDate.Value.Date)
            {
                results.Add(new ValidationResult(Severity.Warning, "BankStatementDate", string.Format("The statement date is before the account's last reconciliation on {0:d}.", account.LastReconcileDate)));
            }
            warnings = results;
            if (results.Any() && !proceed)
            {
                return false;
            }
            foreach (var row in rows)
            {
                row.Cleared = true;
                row.ReconciledDate = statementDate.Date;
            }
            BankLines.MarkJournalLines(Database, rows, true);
            if (account != null && (account.LastReconcileDate == null || account.LastReconcileDate < statementDate.Date))
            {
                account.LastReconcileDate = statementDate.Date;
            }
            Database.Save();
            return true;
        }

        public void ReconcileEmptyAccount(int accountId, DateTime statementDate)
        {
            Database.Table<Account>().First(a => a.Id == accountId).LastReconcileDate = statementDate.Date;
            Database.Save();
        }

        /// <summary>The lines reconciled at the last statement date go back to cleared but unreconciled; the account's last reconciled date goes back to the one before.</summary>
        public void UndoReconciliation(int accountId, DateTime? lastReconciledDate)
        {
            var rows = Database.Table<ClearedJournalLine>().Where(r => r.AccountId == accountId).ToList();
            var undone = rows.Where(r => r.ReconciledDate == lastReconciledDate).ToList();
            foreach (var row in undone)
            {
                row.ReconciledDate = null;
            }
            BankLines.MarkJournalLines(Database, undone, false);
            Database.Table<Account>().First(a => a.Id == accountId).LastReconcileDate = rows.Max(r => r.ReconciledDate);
            Database.Save();
        }
    }
}
