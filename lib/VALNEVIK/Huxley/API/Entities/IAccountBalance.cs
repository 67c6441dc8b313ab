namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An account's balance now.</summary>
    public interface IAccountBalance
    {
        int AccountId { get; }
        decimal? CurrentBalance { get; }
    }
}
