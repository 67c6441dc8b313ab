namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customer and what was sold to them in the period.</summary>
    public interface IBusinessInsightsTopCustomersSummary
    {
        int CardId { get; }
        string CardName { get; }
        decimal Amount { get; }
    }
}
