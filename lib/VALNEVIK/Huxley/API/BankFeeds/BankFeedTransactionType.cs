namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>The kind of a bank feed transaction; C is a cheque.</summary>
    public enum BankFeedTransactionType
    {
        Other,
        C,
        Cheque = C
    }
}
