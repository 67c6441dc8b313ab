namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Whether the company has signed up to employee benefits with the online onboarding service.</summary>
    public interface IOnboardingBenefitsStatusResult
    {
    }
}
