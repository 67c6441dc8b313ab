/*
 * Lists purchase load sources with explicit values from 0 to 2. Unknown is the default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	public enum PurchasesLoadActionParameter
	{
		Unknown = 0,
		LoadFromCards = 1,
		LoadFromSalesRegister = 2
	}
}
