using VALNEVIK.Huxley.API.Common.Filters;

namespace VALNEVIK.Huxley.UI.Controllers.FlareOnboarding
{
    /// <summary>
    /// Interface for onboading controller.
    /// </summary>
    public interface IOnboardingController
    {
        /// <summary>
        /// Build onboarding container a.
        /// </summary>
        void BuildOnboardingContainer<T>(T container) where T : IEmployeeFlareOnboardingContainer;
    }
}
