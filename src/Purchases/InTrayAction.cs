/*
 * Lists in-tray states. NotInTray is 0 and is the default.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	public enum InTrayAction
	{
		NotInTray,
		Link,
		Unlink
	}
}
