/*
 * Declares the hook for opening a view with its default setup.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.ProductMessage
{
	public interface ILaunchViewManager
	{
		/// <summary>
		/// pageTab is untyped, so any object can be passed as the tab.
		/// </summary>
		void ShowUIViewWithDefaultSetup(UIViewType uiViewType, object pageTab);
	}
}
