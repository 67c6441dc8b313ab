/*
 * A journal line found when searching for a transaction to match a bank feed: the line and its
 * business event, the event id, an optional date, the description and the amount.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BankFeedsFindTransactionJournalLineSummary : IBankFeedsFindTransactionJournalLineSummary
    {
        public int JournalLineId { get; set; }
        public int BusinessEventId { get; set; }
        public string EventId { get; set; }
        public DateTime? DateOccurred { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
    }
}
