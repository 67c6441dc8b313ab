namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item, its sales and cost of sales, and its profit as a percentage of sales.</summary>
    public interface IBusinessInsightsItemProfitMarginSummary
    {
        int ItemId { get; }
        string ItemName { get; }
        decimal Sales { get; }
        decimal CostOfSales { get; }
        decimal ProfitMargin { get; }
    }
}
