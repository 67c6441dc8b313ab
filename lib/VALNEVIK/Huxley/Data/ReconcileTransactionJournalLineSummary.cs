/*
 * One journal line in account reconciliation: its parent transaction, line id and change counter,
 * cleared flag, creating screen, whether it can be edited or deleted, and its debit and credit.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ReconcileTransactionJournalLineSummary : IReconcileTransactionJournalLineSummary
    {
        public IReconcileJournalParentSummary JournalParent { get; set; }
        public int JournalLineId { get; set; }
        public long JournalLineChangeCtr { get; set; }
        public bool Cleared { get; set; }
        public WindowID? CreatedByScreen { get; set; }
        public bool IsEditable { get; set; }
        public bool IsDeletable { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
    }
}
