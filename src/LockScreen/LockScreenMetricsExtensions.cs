/*
 * Adds lock-screen fields to a telemetry metrics collection and builds the final trackable under
 * the "LockScreen" name. Each Include method records one value under a fixed key, using the enum's
 * name for the button and the authentication result. Each returns the collection so calls chain,
 * and BuildLockScreen ends the chain with a reference string.
 */
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Controllers.LockScreen
{
    public static class LockScreenMetricsExtensions
    {
        public static Hubble.SDK.Models.Trackable BuildLockScreen(this TrackableMetricsCollection collection, string reference)
        {
            return collection.Build("LockScreen", reference);
        }

        public static TrackableMetricsCollection IncludeClick(this TrackableMetricsCollection collection, LockScreenButton action)
        {
            return collection.Include("ClickLockScreenButton", action.ToString());
        }

        public static TrackableMetricsCollection IncludeReAuthenticateResult(this TrackableMetricsCollection collection,
                                                                             LockScreenAuthenticationResult result)
        {
            return collection.Include("LockScreenAuthenticationResult", result.ToString());
        }

        public static TrackableMetricsCollection IncludeActiveForm(this TrackableMetricsCollection collection, string formName)
        {
            return collection.Include("LockScreenActiveFormOnLock", formName);
        }
    }
}
