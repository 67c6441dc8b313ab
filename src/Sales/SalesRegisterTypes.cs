/*
 * Lists sales register filters. All is 0 and is the default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public enum SalesRegisterTypes
	{
		All,
		Orders,
		Quotes,
		Invoices,
		OpenInvoices,
		ClosedInvoices,
		Returns
	}
}
