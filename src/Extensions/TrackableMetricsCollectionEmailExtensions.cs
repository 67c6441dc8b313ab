using VALNEVIK.Hubble.SDK.Models;
using VALNEVIK.Huxley.API.Entities.Notification;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Controllers.Extensions
{
    /// <summary>
    /// Telemetry helpers that name email events and add email-related observations to a metrics
    /// collection.
    /// </summary>
    public static class TrackableMetricsCollectionEmailExtensions
    {
        /// <summary>
        /// Build Up A <see cref="Trackable"/> from a <see cref="TrackableMetricsCollection"/> for the EmailEmbeddedHtml Event
        /// </summary>
        /// <param name="collection">The <see cref="TrackableMetricsCollection"/></param>
        /// <param name="reference">The <see cref="TrackingContext"/> <see cref="TelemetryIdHeaders"/> to correlate with</param>
        public static Trackable BuildHtmlTelemetry(this TrackableMetricsCollection collection, string reference)
        {
            // Event name string: renaming it separates new data from records already reported
            // under this name.
            return collection.Build("EmailEmbeddedHtml", reference);
        }

        /// <summary>
        /// Build Up A <see cref="Trackable"/> from a <see cref="TrackableMetricsCollection"/> for the Email Event
        /// </summary>
        /// <param name="collection">The <see cref="TrackableMetricsCollection"/></param>
        /// <param name="reference">The <see cref="TrackingContext"/> <see cref="TelemetryIdHeaders"/> to correlate with</param>
        public static Trackable BuildOutlookTelemetry(this TrackableMetricsCollection collection, string reference)
        {
            // Reported as plain "Email" although the method is named for Outlook.
            return collection.Build("Email", reference);
        }

        /// <summary>
        /// Track the Email Method as an Observation within the <see cref="TrackableMetricsCollection"/>
        /// </summary>
        /// <param name="collection">The <see cref="TrackableMetricsCollection"/> to include the observation in</param>
        /// <param name="emailMethod">The executing <see cref="EmailMethods"/></param>
        public static TrackableMetricsCollection IncludeEmailMethod(this TrackableMetricsCollection collection, EmailMethods emailMethod)
        {
            // The observation value is the enum member name, so renaming a member changes what is
            // reported.
            return collection.Include("EmailMethod", emailMethod.ToString());
        }

        /// <summary>
        /// Track the Email Resource Type as an Observation within the <see cref="TrackableMetricsCollection"/>
        /// </summary>
        /// <param name="collection">The <see cref="TrackableMetricsCollection"/> to include the observation in</param>
        /// <param name="emailResourceType">The executing <see cref="EmailResourceType"/></param>
        public static TrackableMetricsCollection IncludeResourceType(this TrackableMetricsCollection collection, EmailResourceType emailResourceType)
        {
            // The value is recorded as the enum member name via ToString.
            return collection.Include("EmailResourceType", emailResourceType.ToString());
        }
    }
}
