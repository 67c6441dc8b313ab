using VALNEVIK.Huxley.API.BankFeeds;
using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A transaction that came in on an account's bank feed, allocated once matched to a business event of the file.</summary>
    public class BankFeedTransaction : IBusinessObject, IBankFeedStatementLine
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int AccountId { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public int? BusinessEventId { get; set; }
        public bool IsAllocated => BusinessEventId.HasValue;
        public BankFeedTransactionType Type { get; set; }
        public int? MatchedCardIdInRule { get; set; }
        /// <summary>The cleared journal line the line was approved against.</summary>
        public int? ClearedJournalLineId { get; set; }
        public bool IsHidden { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public IBankFeedJournalLine ApprovedBankFeedJournalLine { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public IBankFeedProposedLine ProposedLine { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public IBankFeedsMatchJournalLine JournalLine { get; set; }

        int IBankFeedStatementLine.BankFeedTransactionId => Id;
        decimal? IBankFeedStatementLine.Deposit => Amount > 0 ? Amount : (decimal?)null;
        decimal? IBankFeedStatementLine.Withdrawal => Amount < 0 ? -Amount : (decimal?)null;
    }
}
