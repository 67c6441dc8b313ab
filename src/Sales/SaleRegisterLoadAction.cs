/*
 * Lists sales conversions, from NoAction 0 to ConvertQuoteToOrder 3.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public enum SaleRegisterLoadAction
	{
		NoAction = 0,
		ConvertQuoteToInvoice,
		ConvertOrderToInvoice,
		ConvertQuoteToOrder
	}
}
