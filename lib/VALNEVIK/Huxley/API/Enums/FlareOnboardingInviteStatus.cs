namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Where an employee's online onboarding invitation stands.</summary>
    public enum FlareOnboardingInviteStatus
    {
        None,
        InviteLinkRegistered,
        InviteLinkNotRegistered,
        InviteExpiredWithMultipleLink
    }
}
