namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item short at a location for a sale: how many are missing and what is done about them.</summary>
    public interface IBackOrderListSummary
    {
        int ItemId { get; }
        string ItemName { get; }
        int? LocationId { get; }
        decimal Quantity { get; }
        decimal SellRatio { get; }
        BackOrderListAction Action { get; set; }
    }
}
