namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Where the business stands with offering employee benefits through onboarding.</summary>
    public enum FlareOnboardingBenefitsStatus
    {
        None,
        Pending,
        SignedUp,
    }
}
