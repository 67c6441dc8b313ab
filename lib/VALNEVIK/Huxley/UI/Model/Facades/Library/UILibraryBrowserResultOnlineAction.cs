/*
 * The actions an online browser result can carry; Open is the only one.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    public enum UILibraryBrowserResultOnlineAction
    {
        Open
    }
}
