/*
 * Picks the onboarding journey category; Default is the zero value.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum FlareOnboardingJourneyCategory
    {
        Default,
        StpLinked,
    }
}
