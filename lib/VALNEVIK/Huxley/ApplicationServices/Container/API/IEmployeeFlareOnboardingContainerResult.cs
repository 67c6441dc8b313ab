namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The online onboarding service's answer to an invitation sent.</summary>
    public interface IEmployeeFlareOnboardingContainerResult
    {
    }
}
