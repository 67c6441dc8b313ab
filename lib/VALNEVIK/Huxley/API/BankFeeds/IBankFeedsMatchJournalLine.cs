using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>An unreconciled journal line of the feed's account that a statement line can be matched to.</summary>
    public interface IBankFeedsMatchJournalLine
    {
        int JournalLineId { get; }
        IReconcileJournalParentSummary JournalParent { get; }
        decimal? Amount { get; }
    }
}
