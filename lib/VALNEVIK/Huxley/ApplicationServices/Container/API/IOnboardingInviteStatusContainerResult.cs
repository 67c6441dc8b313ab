/*
 * A read-only result with an invitation flow type, an invitation status and a success flag;
 * implementers supply only getters.
 */
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Where an employee's online onboarding invitation stands.</summary>
    public interface IOnboardingInviteStatusContainerResult
    {
        FlareOnboardingInvitationFlowType InviteStatusType { get; }
        FlareOnboardingInviteStatus InviteStatus { get; }
        bool Success { get; }
    }
}
