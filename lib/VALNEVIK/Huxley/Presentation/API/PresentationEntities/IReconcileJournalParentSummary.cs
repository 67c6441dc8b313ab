/*
 * Only JournalTransactionId is required. GroupId, BusinessEventId and DateOccurred are nullable,
 * so a journal transaction can come without a business event.
 */
using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The transaction a reconciliation line belongs to.</summary>
    public interface IReconcileJournalParentSummary
    {
        int JournalTransactionId { get; }
        int? GroupId { get; }
        int? BusinessEventId { get; }
        DateTime? DateOccurred { get; }
        string EventIdentifier { get; }
        string Memo { get; }
    }
}
