/*
 * Default is the zero value; each other member names what a new order is created from or changed
 * from.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Where a new purchase order starts from.</summary>
    public enum PurchaseOrderLoadAction
    {
        Default,
        PurchaseOrderScheduler,
        ChangeQuoteToOrder,
        ChangeReceiveToOrder,
        CreateOrderFromInventoryItem,
        CreateOrderFromSales,
        CreateOrderFromSalesOrder,
        CreateOrderFromSalesQuote
    }
}
