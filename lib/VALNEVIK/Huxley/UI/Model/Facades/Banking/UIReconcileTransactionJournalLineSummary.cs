/*
 * Presents one journal line in the reconcile list. The id, date, event identifier and memo come
 * from the line's journal parent, and the amounts come from the line's own debit and credit.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A row of the reconcile list: the line's debit shows as a deposit, its credit as a withdrawal, and the tick as cleared.</summary>
    public class UIReconcileTransactionJournalLineSummary : UIObject<IReconcileTransactionJournalLineSummary>
    {
        /// <summary>
        /// Held only in this wrapper and never written back to the business object.
        /// </summary>
        private bool _clearedCheckState;

        public UIReconcileTransactionJournalLineSummary(IReconcileTransactionJournalLineSummary businessObject) : base(businessObject)
        {
        }

        public bool ClearedCheckState
        {
            get { return _clearedCheckState; }
            set
            {
                _clearedCheckState = value;
                OnPropertyChanged(nameof(ClearedCheckState));
            }
        }

        public IReconcileJournalParentSummary JournalParent => BusinessObject.JournalParent;
        public int JournalLineId => BusinessObject.JournalLineId;
        /// <summary>
        /// These reads assume JournalParent is present.
        /// </summary>
        public int? JournalParentBusinessEventId => BusinessObject.JournalParent.BusinessEventId;
        public DateTime? JournalParentDateOccurred => BusinessObject.JournalParent.DateOccurred;
        public string JournalParentEventIdentifier => BusinessObject.JournalParent.EventIdentifier;
        public string Memo => BusinessObject.JournalParent.Memo;
        public decimal DepositAmount => BusinessObject.Debit;
        public decimal WithdrawalAmount => BusinessObject.Credit;
        /// <summary>
        /// The foreign-currency amounts are always null here.
        /// </summary>
        public decimal? DepositAmountForeign => null;
        public decimal? WithdrawalAmountForeign => null;
    }
}
