/*
 * Lists sales load sources. Unknown is 0 and is the default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public enum SalesLoadActionParameter
	{
		Unknown = 0,
		LoadFromCards = 1
	}
}
