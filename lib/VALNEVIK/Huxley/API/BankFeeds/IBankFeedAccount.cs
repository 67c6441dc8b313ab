namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>An account registered for a bank feed, with the feed's registration status.</summary>
    public interface IBankFeedAccount
    {
        int AccountId { get; }
        string RegistrationStatus { get; }
    }
}
