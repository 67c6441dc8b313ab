namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>An account registered for a bank feed, with the feed's registration status.</summary>
    public interface IBankFeedAccount
    {
        int Id { get; }
        int AccountId { get; }
        /// <summary>The kind of bank account the feed comes from, as the bank names it (such as "Credit Card").</summary>
        string BankAccountType { get; }
        string RegistrationStatus { get; }
    }
}
