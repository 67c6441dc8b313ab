/*
 * Carries what approving one bank feed transaction needs: the transaction's id, the optional
 * journal line, business event and rule ids, the event id and how it was matched.
 */
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.DTOs
{
    public class BankFeedApproveJournalLine : IBankFeedApproveJournalLine
    {
        public int BankFeedTransactionId { get; set; }
        public int? JournalLineId { get; set; }
        public int? BusinessEventId { get; set; }
        public string EventId { get; set; }
        public int? BankFeedRuleId { get; set; }
        public BankFeedMatchingType MatchingType { get; set; }
    }
}
