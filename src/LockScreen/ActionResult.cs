/*
 * Lock screen outcomes: no action, application closed, logout clicked, or re-authenticated.
 */
namespace VALNEVIK.Huxley.UI.Controllers.LockScreen
{
    public enum ActionResult
    {
        NoAction,
        ApplicationClosedSuccess,
        LogoutButtonClicked,
        ReauthenticateSuccess
    }
}
