using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.FlareOnboarding
{
    /// <summary>What the online onboarding window ended with: what to do next, and the employee it was about.</summary>
    public class UIInviteEmployeeResult
    {
        public FlareActionOnOnboardingWindowClosed Reason { get; set; }
        public IEmployeeSelfOnboardingDetails Employee { get; set; }
    }
}
