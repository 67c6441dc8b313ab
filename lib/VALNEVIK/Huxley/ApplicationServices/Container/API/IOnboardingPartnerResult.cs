namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Whether the user is a partner of the online onboarding service.</summary>
    public interface IOnboardingPartnerResult
    {
        bool IsPartner { get; }
    }
}
