
/*
 * Declares the sink for exceptions raised while handling product messages.
 */
namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
	public interface IProductMessageLogger
	{
		void Log(System.Exception exception);
	}
}
