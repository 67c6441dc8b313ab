/*
 * A journal line offered as a bank feed match, with its parent summary and an optional amount; the
 * interface member returns the concrete parent through its interface type.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BankFeedsMatchJournalLine : IBankFeedsMatchJournalLine
    {
        public int JournalLineId { get; set; }
        public ReconcileJournalParentSummary JournalParent { get; set; }
        public decimal? Amount { get; set; }

        IReconcileJournalParentSummary IBankFeedsMatchJournalLine.JournalParent => JournalParent;
    }
}
