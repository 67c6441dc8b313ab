namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An account's balance as the file last gave it.</summary>
    public interface IAccountBalance
    {
        int AccountId { get; }
        decimal CurrentBalance { get; }
    }
}
