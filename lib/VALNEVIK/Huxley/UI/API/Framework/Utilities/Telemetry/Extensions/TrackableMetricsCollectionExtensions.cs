/*
 * Fluent helpers: Include adds an observation and returns the same collection for chaining, and
 * Build wraps the collection's observations into a Trackable.
 */
using VALNEVIK.Hubble.SDK.Models;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions
{
    public static class TrackableMetricsCollectionExtensions
    {
        /// <summary>Records an observation; a later value under the same key replaces the earlier.</summary>
        public static TrackableMetricsCollection Include(this TrackableMetricsCollection collection, string key, string value)
        {
            collection.Observations[key] = value;
            return collection;
        }

        public static Trackable Build(this TrackableMetricsCollection collection, string name, string reference)
        {
            // name and reference pass through unchanged, and callers use name as the group and
            // reference as the event.
            return new Trackable(name, reference, collection.Observations);
        }
    }
}
