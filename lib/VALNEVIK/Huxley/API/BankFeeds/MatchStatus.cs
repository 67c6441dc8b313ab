namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>Where a statement line stands: no journal line, a match ready to approve, or an approved match.</summary>
    public enum MatchStatus
    {
        Unmatched,
        Approved,
        Matched
    }
}
