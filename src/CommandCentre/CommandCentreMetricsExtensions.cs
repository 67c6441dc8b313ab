/*
 * Extension methods that add Command Centre fields to a fluent telemetry metrics collection. Each
 * Include returns the collection, so calls can be chained. BuildTile starts a "Tile" trackable for
 * a reference, and the enum overloads record the enum member name as text.
 */
using VALNEVIK.Hubble.SDK.Models;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using System;

namespace VALNEVIK.Huxley.UI.Controllers.CommandCentre
{
    public static class CommandCentreMetricsExtensions
    {
        public static Trackable BuildTile(this TrackableMetricsCollection collection, string reference) =>
            collection.Build("Tile", reference);

        public static TrackableMetricsCollection IncludePage(this TrackableMetricsCollection collection, TrackableMetricValue.CommandCentrePage commandCentrePage) =>
            collection.IncludePage(commandCentrePage.ToString());

        public static TrackableMetricsCollection IncludePage(this TrackableMetricsCollection collection, string commandCentrePage) =>
            collection.Include("CommandCentrePage", commandCentrePage);

        public static TrackableMetricsCollection IncludeTile(this TrackableMetricsCollection collection, TrackableMetricValue.CommandCentreTile tileName) =>
            collection.Include("TileName", tileName.ToString());

        /// <summary>
        /// The stack trace is cut to its first 100 characters: a 250-character trace keeps 100, and
        /// a 60-character one is kept whole.
        /// </summary>
        public static TrackableMetricsCollection IncludeError(this TrackableMetricsCollection collection, Exception error) =>
            collection.Include("ErrorName", error.Message).Include("ErrorStackTrace", error.StackTrace.Substring(0, Math.Min(100, error.StackTrace.Length)));

        /// <summary>
        /// The caller passes digits only; "350" is recorded as "350ms".
        /// </summary>
        public static TrackableMetricsCollection IncludeLoadingTime(this TrackableMetricsCollection collection, string loadTime) =>
            collection.Include("TileLoadTime", $"{loadTime}ms");
    }
}
