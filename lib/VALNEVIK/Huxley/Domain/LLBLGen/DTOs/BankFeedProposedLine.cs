/*
 * Records a line that a bank feed rule proposes for one transaction: the rule and its type, an
 * optional card, a memo, and optional business event ids.
 */
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.DTOs
{
    public class BankFeedProposedLine : IBankFeedProposedLine
    {
        public int BankFeedTransactionId { get; set; }
        public int BankFeedRuleId { get; set; }
        public BankFeedRuleType RuleType { get; set; }
        public int? CardId { get; set; }
        public string Memo { get; set; }
        public int? BusinessEventId { get; set; }
        public string EventId { get; set; }
    }
}
