namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Whether invitations carry the Fair Work information statement, and whether employees can only onboard by invitation.</summary>
    public interface IFairWorkInformationStatementSettingResult
    {
        bool IsFwisOptedIn { get; }
        bool IsInviteOnlyOnboardingEnabled { get; }
    }
}
