/*
 * Records telemetry for the onboarding screens. Each public method is a one-line wrapper that
 * picks an event name and the fields it knows. The private Track builds a collection with four
 * fixed keys under one group and sends it. The tracker always comes from the UI context at
 * construction, because the constructor takes no tracker argument.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.FlareOnboarding
{
    /// <summary>Sends the onboarding screens' events, named after what the user did, with the screen, employee and benefits choice.</summary>
    public class FlareTelemetryTracker : IFlareTelemetryTracker
    {
        /// <summary>
        /// Set once in the constructor and shared by every event.
        /// </summary>
        private readonly ITelemetryTracker _tracker;

        public FlareTelemetryTracker(IUIContext context)
        {
            // A null context or config gives a tracker with a null version and false as the
            // enabled argument, instead of an exception.
            _tracker = new TelemetryTracker(context?.CloudContext?.HuxleyVersion, context?.Config != null && context.Config.IsTelemetryEnabled);
        }

        public void TrackOpenFlareEmployeeSelfOnboardingForm(string currentScreen) => Track("OpenEmployeeSelfOnboardingForm", currentScreen);

        /// <summary>
        /// Events that have no screen or employee still send all four keys, each with a null value.
        /// </summary>
        public void TrackClickEmployeeBenefitsButton() => Track("ClickEmployeeBenefitsButton", null);

        public void TrackCancelFromEmployeeBenefitsDuplicateEmailDialog() => Track("CancelFromEmployeeBenefitsDuplicateEmailDialog", null);

        public void TrackContinueFromEmployeeBenefitsDuplicateEmailDialog() => Track("ContinueFromEmployeeBenefitsDuplicateEmailDialog", null);

        /// <summary>
        /// No feature reference is known at submit, so null is passed positionally to reach
        /// isBenefitEnabled.
        /// </summary>
        public void TrackSubmitFlareEmployeeSelfOnboardingForm(string currentScreen, int? employeeId, bool? isBenefitEnabled) =>
            Track("SubmitEmployeeSelfOnboardingForm", currentScreen, employeeId, null, isBenefitEnabled);

        public void TrackOpenFlarePendingInvitesLinkInBrowser(string currentScreen) => Track("OpenPendingInvitesLinkInBrowser", currentScreen);

        /// <summary>
        /// The argument order differs from the private Track, where currentScreen comes first.
        /// </summary>
        public void TrackOpenEmployeeReviewCompleteModal(int? employeeId, string featureReference, string currentScreen) =>
            Track("OpenEmployeeReviewCompleteModal", currentScreen, employeeId, featureReference);

        public void TrackErcSendInvitation(int? employeeId, string currentScreen, bool? isBenefitEnabled) =>
            Track("ErcSendInvitation", currentScreen, employeeId, null, isBenefitEnabled);

        public void TrackErcSendSuccessful(int? employeeId, string currentScreen, bool? isBenefitEnabled) =>
            Track("ErcSendSuccessful", currentScreen, employeeId, null, isBenefitEnabled);

        public void TrackErcSendFailed(int? employeeId, string currentScreen, bool? isBenefitEnabled) =>
            Track("ErcSendFailed", currentScreen, employeeId, null, isBenefitEnabled);

        public void TrackCloseEmployeeReviewCompleteModal(int? employeeId, string featureReference, string currentScreen, bool? isBenefitEnabled) =>
            Track("CloseEmployeeReviewCompleteModal", currentScreen, employeeId, featureReference, isBenefitEnabled);

        public void TrackInformSetDefaultSuperFundModal(int? employeeId, string featureReference, string currentScreen) =>
            Track("InformSetDefaultSuperFundModal", currentScreen, employeeId, featureReference);

        /// <summary>
        /// Every key is included even when its value is null. For example, TrackErcSendFailed(7,
        /// "Review", true) sends EMPLOYEE_ID "7", CURRENT_SCREEN "Review", FEATURE_REFERENCE null
        /// and IS_BENEFIT_ENABLED "True".
        /// </summary>
        private void Track(string eventName, string currentScreen, int? employeeId = null, string featureReference = null, bool? isBenefitEnabled = null)
        {
            _tracker.Track(new TrackableMetricsCollection()
                .Include("CURRENT_SCREEN", currentScreen)
                .Include("EMPLOYEE_ID", employeeId?.ToString())
                .Include("FEATURE_REFERENCE", featureReference)
                .Include("IS_BENEFIT_ENABLED", isBenefitEnabled?.ToString())
                .Build("FlareOnboarding", eventName));
        }
    }
}
