namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>What is owed to suppliers in one ageing period, under a description such as owing or overdue.</summary>
    public interface IBusinessInsightsAgedPayableSummary
    {
        string Description { get; }
        string Period { get; }
        decimal Amount { get; }
    }
}
