/*
 * Reports two setting flags, FWIS opt-in and invite-only onboarding, both false until set.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class FairWorkInformationStatementSettingResult : IFairWorkInformationStatementSettingResult
    {
        public bool IsFwisOptedIn { get; set; }
        public bool IsInviteOnlyOnboardingEnabled { get; set; }
    }
}
