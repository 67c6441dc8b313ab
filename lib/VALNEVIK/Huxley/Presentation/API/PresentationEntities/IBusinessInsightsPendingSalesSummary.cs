namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Open sale orders or quotes: their total or their number.</summary>
    public interface IBusinessInsightsPendingSalesSummary
    {
        string Description { get; }
        decimal Amount { get; }
    }
}
