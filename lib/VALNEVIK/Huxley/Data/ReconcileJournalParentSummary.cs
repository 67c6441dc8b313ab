/*
 * The transaction behind a reconciliation journal line: journal transaction id, optional group and
 * business event ids, date, event identifier and memo.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ReconcileJournalParentSummary : IReconcileJournalParentSummary
    {
        public int JournalTransactionId { get; set; }
        public int? GroupId { get; set; }
        public int? BusinessEventId { get; set; }
        public DateTime? DateOccurred { get; set; }
        public string EventIdentifier { get; set; }
        public string Memo { get; set; }
    }
}
