/*
 * Lists customer search scopes. AllCustomers is 0 and is the default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public enum CustomerSearchBy
	{
		AllCustomers,
		Customer
	}
}
