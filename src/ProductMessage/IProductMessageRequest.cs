/*
 * Declares the calls that fetch product messages and mark one as seen.
 */
namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
	public interface IProductMessageRequest
	{
		ProductMessageServerResponse Get();
		/// <summary>
		/// Takes the same message and ignore flag as IProductMessageRequestHelper.GetParameter.
		/// </summary>
		SeenResponse Seen(IProductMessage message, bool ignore);
	}
}
