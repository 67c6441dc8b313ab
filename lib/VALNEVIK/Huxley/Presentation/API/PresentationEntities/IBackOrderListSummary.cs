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
        /// <summary>Stock units in one buying unit of the item.</summary>
        decimal BuyRatio { get; }
        BackOrderListAction Action { get; set; }
    }
}
