namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A line of a statement that a bank feed delivered.</summary>
    public interface IBankFeedStatementLine
    {
        System.DateTime Date { get; }
        string Description { get; }
        decimal? Withdrawal { get; }
        decimal? Deposit { get; }
    }
}
