namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item with less on hand than its alert level: bought from a supplier (ordered), built from components, or both.</summary>
    public interface IStockAlertList
    {
        int Id { get; }
        string ItemNumber { get; }
        string ItemName { get; }
        double OnHand { get; }
        double MinimumLevel { get; }
        bool IsOrder { get; }
        bool IsBuild { get; }
    }
}
