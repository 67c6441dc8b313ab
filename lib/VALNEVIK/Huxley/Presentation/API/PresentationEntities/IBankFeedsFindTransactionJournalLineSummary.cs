using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A posted line of an account, not yet reconciled, that a bank feed line could be matched to.</summary>
    public interface IBankFeedsFindTransactionJournalLineSummary
    {
        int JournalLineId { get; }
        int BusinessEventId { get; }
        string EventId { get; }
        DateTime? DateOccurred { get; }
        string Description { get; }
        decimal Amount { get; }
    }
}
