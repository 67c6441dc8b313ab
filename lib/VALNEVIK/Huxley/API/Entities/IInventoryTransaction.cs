namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A change to an item's units on hand at one place it is kept.</summary>
    public interface IInventoryTransaction
    {
        int ItemId { get; }
        int InventoryPoolId { get; }
        double Quantity { get; }
    }
}
