namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An expense account and what was spent on it.</summary>
    public interface IBusinessInsightsTopSpendingSummary
    {
        int AccountId { get; }
        string AccountName { get; }
        decimal Amount { get; }
    }
}
