/*
 * Lists supplier search scopes. AllSuppliers is 0 and is the default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	public enum SupplierSearchBy
	{
		AllSuppliers,
		Supplier
	}
}
