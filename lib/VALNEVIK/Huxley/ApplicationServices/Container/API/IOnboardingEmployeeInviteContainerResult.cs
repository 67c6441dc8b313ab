namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The online onboarding service's invitation of an employee.</summary>
    public interface IOnboardingEmployeeInviteContainerResult
    {
    }
}
