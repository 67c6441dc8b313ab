/*
 * Starts an in-tray update check; it returns void, so callers cannot await it.
 */
namespace VALNEVIK.Huxley.UI.Controllers.InTray
{
    public interface IInTrayDocumentsDataRefresher
    {
        void CheckForUpdatesAsync();
    }
}
