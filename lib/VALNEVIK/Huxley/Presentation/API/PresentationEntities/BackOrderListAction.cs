namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>What is done about an item sold beyond the stock on hand.</summary>
    public enum BackOrderListAction
    {
        BackOrder,
        Build,
        Buy
    }
}
