/*
 * Lists the conversions a purchase register load can apply. NoAction is 0, and later members count
 * up implicitly, so CreateOrderFromSalesInvoice is 9.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	public enum PurchaseRegisterLoadAction
	{
		NoAction = 0,
		ChangeQuoteToOrder,
		ChangeQuoteToBill,
		ChangeOrderToBill,
		ReceiveOrderItems,
		ChangeReceiveToOrder,
		CreateOrderFromSalesOrder,
		CreateOrderFromSalesQuote,
		CreateOrderFromInventoryItem,
		CreateOrderFromSalesInvoice
	}
}
