namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The company's onboarding invitation settings, read or saved as the signed-in user.</summary>
    public class FairWorkInfoStatementSettingContainer
    {
        public bool IsFwisOptedIn { get; set; }
        public bool IsInviteOnlyOnboardingEnabled { get; set; }
        public string UserToken { get; set; }
        public string UserId { get; set; }
    }
}
