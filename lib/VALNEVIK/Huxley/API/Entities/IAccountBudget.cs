namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The amount budgeted for an account in one month.</summary>
    public interface IAccountBudget
    {
        int AccountId { get; set; }
        int Year { get; set; }
        int Month { get; set; }
        decimal Amount { get; set; }
    }
}
