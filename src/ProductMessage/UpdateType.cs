/*
 * Lists the kinds of installer update. Unsupported is the default value, 0.
 */
namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
	public enum UpdateType
	{
		Unsupported,
		ClientInstaller,
		FullInstaller
	}
}
