namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>What customers owe in one ageing period, under a description such as owing or overdue.</summary>
    public interface IBusinessInsightsAgedReceivableSummary
    {
        string Description { get; }
        string Period { get; }
        decimal Amount { get; }
    }
}
