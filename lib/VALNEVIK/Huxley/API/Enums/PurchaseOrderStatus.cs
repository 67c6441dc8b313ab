namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>How much of an order has been received.</summary>
    public enum PurchaseOrderStatus
    {
        Open,
        Partial,
        Received
    }
}
