/*
 * Lets code ask any library item whether it is an online file, as UILibraryItem answers.
 */
namespace VALNEVIK.Huxley.UI.Model.Facades.Library
{
    public interface IUILibraryItem
    {
        bool IsOnlineFile { get; }
    }
}
