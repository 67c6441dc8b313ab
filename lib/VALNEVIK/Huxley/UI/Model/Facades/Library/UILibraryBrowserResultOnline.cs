/*
 * A browser result that carries only an online action. It passes null to the
 * UILibraryBrowserResult base and keeps the action, which cannot change later.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    public class UILibraryBrowserResultOnline : UILibraryBrowserResult
    {
        public UILibraryBrowserResultOnline(UILibraryBrowserResultOnlineAction action) : base(null)
        {
            Action = action;
        }

        public UILibraryBrowserResultOnlineAction Action { get; }
    }
}
