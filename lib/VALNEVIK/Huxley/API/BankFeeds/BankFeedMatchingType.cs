namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>How a statement line came to be approved: a suggested match, a rule's transaction, or a transaction entered from banking.</summary>
    public enum BankFeedMatchingType
    {
        MatchApprove,
        TransactionRuleApprove,
        BankingApprove
    }
}
