/*
 * Records lending hub actions as telemetry, building a fresh tracker on each call from the current
 * Huxley version and telemetry setting. The tracker factory defaults to TelemetryTracker but can
 * be replaced through the second constructor.
 */
using System;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class LoansAndFinanceController : BaseController
    {
        private readonly Func<string, bool, ITelemetryTracker> _telemetryTrackerProvider = (
            huxleyVersion,
            isTelemetryEnabled) => new TelemetryTracker(huxleyVersion, isTelemetryEnabled);

        public LoansAndFinanceController()
        {
        }

        public LoansAndFinanceController(
            Func<string, bool, ITelemetryTracker> telemetryTrackerProvider)
        {
            // No null check is made here, so a null factory fails only when an action is tracked.
            _telemetryTrackerProvider = telemetryTrackerProvider;
        }

        public void TrackLendingHubAction(TrackableMetricValue.LendingHubAction action)
        {
            // The version and the telemetry flag are read at call time, so config changes affect
            // later calls.
            var telemetryTracker = _telemetryTrackerProvider(
                Context.CloudContext.HuxleyVersion,
                Context.Config.IsTelemetryEnabled);
            telemetryTracker.TrackLendingHubFeatures(action);
        }
    }
}
