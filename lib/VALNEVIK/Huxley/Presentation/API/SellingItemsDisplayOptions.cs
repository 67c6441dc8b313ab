namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>What the top selling items are ranked by: sales in dollars, units sold, or profit.</summary>
    public enum SellingItemsDisplayOptions
    {
        Sales,
        Units,
        Profit
    }
}
