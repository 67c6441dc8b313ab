/*
 * Holds every telemetry event in one process-wide list, with each access locked on that list.
 * Track appends an event. Tracked hands out a copied array, so readers can enumerate it while
 * other threads keep adding. Nothing here ever removes an event.
 */
using System.Collections.Generic;
using VALNEVIK.Hubble.SDK.Models;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>Keeps the telemetry events of this session in memory; nothing is sent anywhere.</summary>
    public static class TelemetrySink
    {
        private static readonly List<Trackable> _tracked = new List<Trackable>();

        public static IReadOnlyList<Trackable> Tracked
        {
            get
            {
                lock (_tracked)
                {
                    return _tracked.ToArray();
                }
            }
        }

        public static void Track(Trackable trackable)
        {
            lock (_tracked)
            {
                _tracked.Add(trackable);
            }
        }
    }
}
