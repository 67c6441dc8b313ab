namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item and what was sold of it in the financial year.</summary>
    public interface IBusinessInsightsTopSellingItemsSummary
    {
        int ItemId { get; }
        string ItemName { get; }
        decimal Amount { get; }
    }
}
