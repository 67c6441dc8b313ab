namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>How an employee was invited to onboard: not at all, or to fill in the details remotely.</summary>
    public enum FlareOnboardingInvitationFlowType
    {
        None,
        Remote
    }
}
