namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>Where the company's bank feed subscription stands, as the bank feed server says.</summary>
    public enum BankFeedEntitlementStatus
    {
        Unknown,
        Active,
        Trialling,
        Arrears,
        Suspended,
        ExpiredTrial,
        Cancelled
    }
}
