/*
 * Decides whether to show tap-to-pay onboarding, gives its help link, and redirects using a
 * tracking source.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface ITapToPayHelper
    {
        bool ShouldShowTapToPayOnboardingNotification();

        string GetTapToPayHelpLink();

        void RedirectToTapToPayOnboarding(string trackingSource);
    }
}
