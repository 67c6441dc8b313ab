namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>
    /// Where an order stands: open, pending (holding the items an invoice back-ordered), complete
    /// once made an invoice, or closed.
    /// </summary>
    public enum SaleOrderStatus
    {
        Open,
        Pending,
        Complete,
        Closed
    }
}
