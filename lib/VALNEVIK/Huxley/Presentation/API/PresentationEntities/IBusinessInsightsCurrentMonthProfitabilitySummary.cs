namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Income, expenses or profit of the month.</summary>
    public interface IBusinessInsightsCurrentMonthProfitabilitySummary
    {
        string Description { get; }
        decimal Amount { get; }
    }
}
