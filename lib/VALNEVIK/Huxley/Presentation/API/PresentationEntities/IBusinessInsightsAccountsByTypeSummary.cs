namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An account of the type asked for and its balance.</summary>
    public interface IBusinessInsightsAccountsByTypeSummary
    {
        int AccountId { get; }
        string AccountNumber { get; }
        string AccountName { get; }
        decimal Balance { get; }
    }
}
