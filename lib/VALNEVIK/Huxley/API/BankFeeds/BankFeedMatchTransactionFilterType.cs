namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>Which statement lines the match screen lists: those still to approve, approved ones or hidden ones.</summary>
    public enum BankFeedMatchTransactionFilterType
    {
        Current,
        Approved,
        Hidden
    }
}
