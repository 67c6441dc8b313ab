namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A supplier and what was bought from them in the period.</summary>
    public interface IBusinessInsightsTopSuppliersSummary
    {
        int CardId { get; }
        string CardName { get; }
        decimal Amount { get; }
    }
}
