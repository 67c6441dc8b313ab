/*
 * Cleared is the one settable member, so ticking a line changes this row in place.
 * JournalLineChangeCtr is a long, CreatedByScreen is a nullable WindowID, and JournalParent links
 * the line to its transaction.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An unreconciled journal line of the account being reconciled.</summary>
    public interface IReconcileTransactionJournalLineSummary
    {
        IReconcileJournalParentSummary JournalParent { get; }
        int JournalLineId { get; }
        long JournalLineChangeCtr { get; }
        bool Cleared { get; set; }
        WindowID? CreatedByScreen { get; }
        bool IsEditable { get; }
        bool IsDeletable { get; }
        decimal Debit { get; }
        decimal Credit { get; }
    }
}
