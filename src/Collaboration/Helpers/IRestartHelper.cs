/*
 * Restarts the application, either with no argument or from a given path.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Collaboration.Helpers
{
    public interface IRestartHelper
    {
        void RestartApp();
        void RestartApp(string path);
    }
}
