namespace VALNEVIK.Huxley.API.Presentation.PresentationEntities
{
    /// <summary>A line of an open sale or purchase order that still waits for an item: stored order lines implement it.</summary>
    public interface IItemOrderLine
    {
        int ItemId { get; }
        double OutstandingQuantity { get; }
        bool IsPurchaseOrder { get; }
    }
}
