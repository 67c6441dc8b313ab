/*
 * Declares one method per tracked onboarding action. Parameters are nullable, and the
 * implementation in this document still sends a null value under its key.
 */
namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.FlareOnboarding
{
    /// <summary>Telemetry of the employee online onboarding screens.</summary>
    public interface IFlareTelemetryTracker
    {
        void TrackOpenFlareEmployeeSelfOnboardingForm(string currentScreen);
        void TrackClickEmployeeBenefitsButton();
        void TrackCancelFromEmployeeBenefitsDuplicateEmailDialog();
        void TrackContinueFromEmployeeBenefitsDuplicateEmailDialog();
        /// <summary>
        /// isBenefitEnabled is bool?, so an unknown choice can be passed as null.
        /// </summary>
        void TrackSubmitFlareEmployeeSelfOnboardingForm(string currentScreen, int? employeeId, bool? isBenefitEnabled);
        void TrackOpenFlarePendingInvitesLinkInBrowser(string currentScreen);
        /// <summary>
        /// featureReference and currentScreen are both strings, and the parameter order varies
        /// between methods. Swapped arguments still compile, so naming the arguments avoids
        /// mix-ups.
        /// </summary>
        void TrackOpenEmployeeReviewCompleteModal(int? employeeId, string featureReference, string currentScreen);
        void TrackErcSendInvitation(int? employeeId, string currentScreen, bool? isBenefitEnabled);
        void TrackErcSendSuccessful(int? employeeId, string currentScreen, bool? isBenefitEnabled);
        void TrackErcSendFailed(int? employeeId, string currentScreen, bool? isBenefitEnabled);
        void TrackCloseEmployeeReviewCompleteModal(int? employeeId, string featureReference, string currentScreen, bool? isBenefitEnabled);
        void TrackInformSetDefaultSuperFundModal(int? employeeId, string featureReference, string currentScreen);
    }
}
