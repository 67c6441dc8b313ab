/*
 * Lists sales statuses. Open is 0 and is the default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public enum SalesStatus
	{
		Open,
		Closed,
		Credit,
		Order,
		Quote
	}
}
