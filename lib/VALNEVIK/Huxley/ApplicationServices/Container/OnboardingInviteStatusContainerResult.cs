/*
 * Result object that pairs an invitation flow type and an invite status with a Success flag, which
 * stays false until set.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class OnboardingInviteStatusContainerResult : IOnboardingInviteStatusContainerResult
    {
        public FlareOnboardingInvitationFlowType InviteStatusType { get; set; }
        public FlareOnboardingInviteStatus InviteStatus { get; set; }
        public bool Success { get; set; }
    }
}
